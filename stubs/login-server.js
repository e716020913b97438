// Stand-in for Eloqua's login service. It answers GET /id (basic authentication of
// Company\User:Password) and POST /auth/oauth2/token (basic authentication of ClientId:ClientSecret
// with a password grant), checking both against the accounts file it is started with.
// Usage: node stubs/login-server.js <port> [accounts.json]
const crypto = require('crypto');
const fs = require('fs');
const http = require('http');
const path = require('path');

const port = Number(process.argv[2]);
const accounts = JSON.parse(fs.readFileSync(process.argv[3] || path.join(__dirname, 'accounts.json'), 'utf8'));

function basicCredentials(request) {
  const match = /^Basic (.+)$/.exec(request.headers.authorization || '');
  const text = match ? Buffer.from(match[1], 'base64').toString('utf8') : '';
  const colon = text.indexOf(':');
  return colon < 0 ? [] : [text.slice(0, colon), text.slice(colon + 1)];
}

function findAccount(login, password) {
  return accounts.find(a => `${a.company}\\${a.user}` === login && a.password === password);
}

function reply(response, status, body) {
  response.writeHead(status, { 'Content-Type': 'application/json' });
  response.end(JSON.stringify(body));
}

http.createServer((request, response) => {
  let body = '';
  request.on('data', chunk => body += chunk);
  request.on('end', () => {
    const [name, secret] = basicCredentials(request);
    if (request.method === 'GET' && request.url === '/id') {
      const account = findAccount(name, secret);
      if (!account) return reply(response, 401, { error: 'unauthorized' });
      return reply(response, 200, { site: { name: account.company }, user: { username: account.user } });
    }
    if (request.method === 'POST' && request.url === '/auth/oauth2/token') {
      if (!accounts.some(a => a.clientId === name && a.clientSecret === secret)) {
        return reply(response, 401, { error: 'invalid_client' });
      }
      const form = new URLSearchParams(body);
      if (form.get('grant_type') !== 'password' || !findAccount(form.get('username'), form.get('password'))) {
        return reply(response, 400, { error: 'invalid_grant' });
      }
      const token = () => crypto.randomBytes(24).toString('base64');
      return reply(response, 200, { access_token: token(), token_type: 'bearer', expires_in: 28800, refresh_token: token() });
    }
    reply(response, 404, { error: 'not_found' });
  });
}).listen(port, '127.0.0.1', () => console.log(`Stand-in Eloqua login service on http://127.0.0.1:${port}`));
