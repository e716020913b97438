// Drives the settings page served by xsp4 (started with the stand-in login server by start.sh) in Chromium.
const { test, before, after } = require('node:test');
const assert = require('node:assert');
const { spawn } = require('node:child_process');
const { randomUUID } = require('node:crypto');
const { chromium } = require('playwright-core');

const base = 'http://127.0.0.1:8080/Views/Admin/Settings.aspx';
const good = { uxUserName: 'alice', uxPassword: 'wonderland', uxCompanyName: 'Acme' };
const oauth = { uxClientId: 'acme-client', uxClientSecret: 'acme-secret' };
let server, browser;

before(async () => {
    server = spawn('bash', ['start.sh'], { detached: true, stdio: 'ignore' });
    for (let tries = 0; !(await fetch(base).then(r => r.ok, () => false)); tries++) {
        assert.ok(tries < 300, 'the page did not come up');
        await new Promise(r => setTimeout(r, 1000));
    }
    browser = await chromium.launch({ executablePath: '/usr/bin/chromium', args: ['--headless', '--no-sandbox', '--disable-gpu',
        '--disable-quic', '--no-first-run', '--disable-background-networking', '--disable-component-update', '--disable-sync'] });
});

after(async () => {
    await browser?.close();
    process.kill(-server.pid);
});

const $ = (page, id) => page.locator(`[id$="_${id}"]`);

async function open() {
    const page = await browser.newPage();
    await page.goto(`${base}?instance=${randomUUID()}`);
    return page;
}

async function fill(page, fields, withOAuth = false) {
    await $(page, 'uxConnectorName').fill('Eloqua ' + randomUUID());
    if (withOAuth) await $(page, 'cbEnableOAuth2').check();
    for (const [id, value] of Object.entries(fields)) await $(page, id).fill(value);
}

async function click(page, button) {
    await Promise.all([page.waitForEvent('load'), $(page, button).click()]);
}

test('opening the page shows the labels, then the stored settings locked', async () => {
    const page = await open();
    const labels = { lblConnectorName: 'Connector name', lblUserName: 'User name', lblPassword: 'Password',
        lblCompanyName: 'Company name', lblClientId: 'Client id', lblClientSecret: 'Client secret' };
    for (const [id, text] of Object.entries(labels)) assert.strictEqual(await $(page, id).textContent(), text);
    assert.strictEqual(await page.locator('label[for$="_cbEnableOAuth2"]').textContent(), 'Sign in with OAuth2');
    await fill(page, good);
    await click(page, 'btnSave');
    await page.goto(page.url());
    assert.strictEqual(await $(page, 'uxUserName').inputValue(), 'alice');
    assert.ok(await $(page, 'uxUserName').isDisabled());
    assert.ok(await $(page, 'btnEdit').isVisible());
    assert.strictEqual(await $(page, 'btnSave').count(), 0);
});

test('the OAuth2 checkbox shows and enables the client id and secret without a postback', async () => {
    const page = await open();
    await page.evaluate(() => { window.samePage = true; });
    await $(page, 'cbEnableOAuth2').check();
    assert.ok(await $(page, 'uxClientId').isEnabled() && await $(page, 'uxClientSecret').isEnabled());
    assert.ok(await $(page, 'uxClientSecretRequired').isVisible());
    await $(page, 'cbEnableOAuth2').uncheck();
    assert.ok(await $(page, 'divOauth').isHidden());
    assert.ok(await $(page, 'uxClientId').isDisabled());
    assert.ok(await page.evaluate(() => window.samePage));
});

test('Save with good credentials, plain and with OAuth2, shows success and locks the form', async () => {
    for (const withOAuth of [false, true]) {
        const page = await open();
        await fill(page, withOAuth ? { ...good, ...oauth } : good, withOAuth);
        const name = await $(page, 'uxConnectorName').inputValue();
        await click(page, 'btnSave');
        assert.strictEqual(await $(page, 'pStatusMessage').textContent(), 'The connector settings were saved.');
        assert.strictEqual(await $(page, 'controlDescription').textContent(), 'Eloqua connector: ' + name);
        assert.ok(await $(page, 'uxPassword').isDisabled() && await $(page, 'uxClientId').isDisabled());
        assert.ok(await $(page, 'btnEdit').isVisible());
    }
});

test('Edit opens the saved form again, OAuth2 inputs included', async () => {
    const page = await open();
    await fill(page, { ...good, ...oauth }, true);
    await click(page, 'btnSave');
    await click(page, 'btnEdit');
    assert.ok(await $(page, 'uxUserName').isEnabled() && await $(page, 'uxClientSecret').isEnabled());
    assert.ok(await $(page, 'btnSave').isVisible());
});

test('Save refuses missing fields, blank client ids, wrong sign-ins and names in use', async () => {
    let page = await open();
    await fill(page, { ...good, uxUserName: '' });
    await click(page, 'btnSave');
    assert.strictEqual(await $(page, 'uxUserNameRequired').textContent(), '* Required');
    assert.strictEqual(await $(page, 'pStatusMessage').count(), 0);

    await fill(page, { ...good, uxClientId: '  ', uxClientSecret: 'acme-secret' }, true);
    await click(page, 'btnSave');
    assert.strictEqual(await $(page, 'pErrorMessage').textContent(), 'Error saving connector configuration: Invalid Credentials');

    for (const [fields, withOAuth] of [[{ ...good, uxPassword: 'wrong' }, false], [{ ...good, ...oauth, uxClientSecret: 'wrong' }, true]]) {
        page = await open();
        await fill(page, fields, withOAuth);
        await click(page, 'btnSave');
        assert.strictEqual(await $(page, 'pErrorMessage').textContent(), 'Error saving connector configuration: Invalid Credentials');
        assert.strictEqual(await $(page, 'pStatusMessage').count(), 0);
        await page.goto(page.url());
        assert.ok(await $(page, 'btnSave').isVisible());
    }

    await fill(page, good);
    await click(page, 'btnSave');
    const name = await $(page, 'uxConnectorName').inputValue();
    page = await open();
    await fill(page, good);
    await $(page, 'uxConnectorName').fill(name);
    await click(page, 'btnSave');
    assert.strictEqual(await $(page, 'lblConnectorNameRequired').textContent(), '* This name is already used by another connector.');
});
