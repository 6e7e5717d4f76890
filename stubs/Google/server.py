#!/usr/bin/env python3
"""Stand-in for Google's servers on loopback: the OAuth token endpoint, the People API, the Calendar
API and the photo host, fed from a JSON data file (see README.md). The add-in reaches it unchanged:
the host process gets https_proxy/http_proxy=http://127.0.0.1:PORT, and this proxy answers CONNECT
itself, ending TLS with a certificate for the Google hosts that it makes with openssl at first start
and trusts for Mono with cert-sync --user at every start.

    server.py serve --data DATA.json [--port N] [--state DIR]
    server.py signin EMAIL --data DATA.json --profile HOST_PROFILE

signin plays the consenting user of an account of the data file: it saves a search node for the
account in the host stand-in's profile and the token that the consent would give into that node's
folder under GoogleAuthStore.
"""
import argparse
import base64
import datetime
import gzip
import json
import os
import ssl
import subprocess
import sys
import threading
import time
import urllib.parse
import uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
import socketserver

HOSTS = ['www.googleapis.com', 'people.googleapis.com', 'oauth2.googleapis.com', 'accounts.google.com', 'lh3.googleusercontent.com']
PHOTO_HOST = 'lh3.googleusercontent.com'
NODES_FILE = 'nodes-Jallavik.Client.GoogleConnector.GoogleConnector.xml'
TOKEN_LIFETIME = 3600


def b64(s):
    return base64.urlsafe_b64encode(s.encode()).decode().rstrip('=')


def unb64(s):
    return base64.urlsafe_b64decode(s + '=' * (-len(s) % 4)).decode()


def access_token(email):
    return 'at.%s.%d' % (b64(email), int(time.time()))


def refresh_token(email):
    return 'rt.' + b64(email)


class Store:
    """The data file's accounts, with what clients create kept in memory."""

    def __init__(self, path):
        self.folder = os.path.dirname(os.path.abspath(path))
        with open(path) as f:
            data = json.load(f)
        self.accounts = {a['email']: a for a in data.get('accounts', [])}
        for account in self.accounts.values():
            for calendar in account.get('calendars', []):
                for event in calendar.get('events', []):
                    for time_ in (event['start'], event['end']):
                        for key in ('date', 'dateTime'):
                            if time_.get(key, '')[:1] in ('+', '-'):
                                time_[key] = relative(time_[key])
        self.photos = {}
        for name, file in data.get('photos', {}).items():
            with open(os.path.join(self.folder, file), 'rb') as f:
                self.photos['/' + name.lstrip('/')] = f.read()
        self.lock = threading.Lock()
        self.next_id = 1


def ensure_certificate(state):
    """Each state's certificate has a subject of its own: Mono's store files certificates by subject."""
    cert, key = os.path.join(state, 'cert.pem'), os.path.join(state, 'key.pem')
    if not os.path.exists(cert):
        os.makedirs(state, exist_ok=True)
        san = ','.join('DNS:' + h for h in HOSTS)
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-keyout', key, '-out', cert,
                        '-days', '3650', '-subj', '/CN=google-stand-in ' + os.urandom(6).hex(), '-addext', 'subjectAltName=' + san],
                       check=True, capture_output=True)
    subprocess.run(['cert-sync', '--user', cert], check=True, capture_output=True)
    return cert, key


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'
    store = None
    tls = None
    host = None

    def log_message(self, format, *args):
        sys.stderr.write('google stand-in: %s %s\n' % (self.host or '', format % args))

    # ------------------------------------------------------------------ plumbing
    def do_CONNECT(self):
        self.host = self.path.split(':')[0]
        self.send_response(200, 'Connection established')
        self.end_headers()
        self.wfile.flush()
        self.connection = self.tls.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile('rb')
        self.wfile = socketserver._SocketWriter(self.connection)
        self.close_connection = False

    def body(self):
        if self.headers.get('Transfer-Encoding', '').lower() == 'chunked':
            data = b''
            while True:
                size = int(self.rfile.readline().strip().split(b';')[0], 16)
                if size == 0:
                    self.rfile.readline()
                    break
                data += self.rfile.read(size)
                self.rfile.readline()
        else:
            data = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        if self.headers.get('Content-Encoding', '').lower() == 'gzip':
            data = gzip.decompress(data)
        return data

    def reply(self, status, payload, content_type='application/json; charset=UTF-8'):
        data = payload if isinstance(payload, bytes) else json.dumps(payload).encode()
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, status, message, reason='FAILED'):
        self.reply(status, {'error': {'code': status, 'message': message, 'status': reason,
                                      'errors': [{'message': message, 'domain': 'global', 'reason': reason}]}})

    def route(self, method):
        url = urllib.parse.urlsplit(self.path)
        host = url.hostname or self.host or self.headers.get('Host', '').split(':')[0]
        query = dict(urllib.parse.parse_qsl(url.query))
        body = self.body()
        path = urllib.parse.unquote(url.path)
        try:
            if method == 'POST' and path.endswith('/token'):
                return self.token(dict(urllib.parse.parse_qsl(body.decode())))
            if host == PHOTO_HOST and method == 'GET':
                photo = self.store.photos.get(path)
                return self.reply(200, photo, 'image/jpeg') if photo is not None else self.error(404, 'no photo ' + path, 'NOT_FOUND')
            account = self.account()
            if account is None:
                return self.error(401, 'Request had invalid authentication credentials.', 'UNAUTHENTICATED')
            api = 'people' if host == 'people.googleapis.com' else 'calendar'
            for failing in account.get('failing', []):
                if failing['api'] == api and failing.get('path', '') in path:
                    return self.error(failing.get('status', 500), failing.get('message', 'stand-in failure'))
            if api == 'people':
                return self.people(method, path, query, body, account)
            return self.calendar(method, path, query, account)
        except (KeyError, ValueError, IndexError) as e:
            return self.error(400, 'bad request: %r' % e, 'INVALID_ARGUMENT')

    do_GET = lambda self: self.route('GET')
    do_POST = lambda self: self.route('POST')
    do_PATCH = lambda self: self.route('PATCH')

    def account(self):
        auth = self.headers.get('Authorization', '')
        try:
            kind, email, issued = auth.split(' ', 1)[1].split('.')
            if kind != 'at' or time.time() - int(issued) > TOKEN_LIFETIME:
                return None
            return self.store.accounts.get(unb64(email))
        except (IndexError, ValueError):
            return None

    # ------------------------------------------------------------------ OAuth
    def token(self, form):
        if form.get('grant_type') == 'refresh_token':
            token = form.get('refresh_token', '')
            email = unb64(token[3:]) if token.startswith('rt.') else None
            if email in self.store.accounts:
                return self.reply(200, {'access_token': access_token(email), 'expires_in': TOKEN_LIFETIME, 'token_type': 'Bearer'})
        return self.reply(400, {'error': 'invalid_grant', 'error_description': 'Token has been expired or revoked.'})

    # ------------------------------------------------------------------ People API
    def people(self, method, path, query, body, account):
        contacts = account.setdefault('contacts', [])
        if method == 'GET' and path == '/v1/people/me':
            primary = {'primary': True, 'sourcePrimary': True}
            return self.reply(200, {'resourceName': account.get('resourceName', 'people/me'),
                                    'emailAddresses': [{'value': account['email'], 'metadata': primary}]})
        if method == 'GET' and path == '/v1/people/me/connections':
            start = int(query.get('pageToken') or 0)
            size = min(int(query.get('pageSize') or 100), 1000)
            fields = set(query.get('personFields', '').split(','))
            page = [{k: v for k, v in p.items() if k in fields or k in ('resourceName', 'etag')} for p in contacts[start:start + size]]
            result = {'connections': page, 'totalPeople': len(contacts)}
            if start + size < len(contacts):
                result['nextPageToken'] = str(start + size)
            return self.reply(200, result)
        if method == 'POST' and path == '/v1/people:createContact':
            person = json.loads(body)
            for values in person.values():
                for i, value in enumerate(values if isinstance(values, list) else []):
                    value.setdefault('metadata', {'primary': i == 0, 'sourcePrimary': i == 0})
            with self.store.lock:
                taken = {p.get('resourceName') for p in contacts}
                while 'people/c%d' % self.store.next_id in taken:
                    self.store.next_id += 1
                person['resourceName'] = 'people/c%d' % self.store.next_id
                self.store.next_id += 1
                contacts.append(person)
            return self.reply(200, person)
        if method == 'PATCH' and path.endswith(':updateContactPhoto'):
            name = path[len('/v1/'):-len(':updateContactPhoto')]
            person = next(p for p in contacts if p.get('resourceName') == name)
            photo = '/photos/' + name.split('/')[-1]
            self.store.photos[photo] = base64.b64decode(json.loads(body)['photoBytes'])
            person['photos'] = [{'url': 'https://%s%s' % (PHOTO_HOST, photo), 'metadata': {'primary': True}}]
            return self.reply(200, {'person': person})
        if method == 'GET' and path == '/v1/contactGroups':
            return self.reply(200, {'contactGroups': account.get('contactGroups', [])})
        return self.error(404, 'no such People API method: %s %s' % (method, path), 'NOT_FOUND')

    # ------------------------------------------------------------------ Calendar API
    def calendar(self, method, path, query, account):
        calendars = account.get('calendars', [])

        def entry(c):
            return {k: v for k, v in c.items() if k != 'events'}

        prefix = '/calendar/v3/users/me/calendarList'
        if method == 'GET' and path == prefix:
            return self.reply(200, {'kind': 'calendar#calendarList', 'items': [entry(c) for c in calendars]})
        if method == 'GET' and path.startswith(prefix + '/'):
            wanted = path[len(prefix) + 1:]
            found = [c for c in calendars if c['id'] == wanted or (wanted == 'primary' and c.get('primary'))]
            return self.reply(200, entry(found[0])) if found else self.error(404, 'Not Found', 'NOT_FOUND')
        if method == 'GET' and path.startswith('/calendar/v3/calendars/') and path.endswith('/events'):
            wanted = path[len('/calendar/v3/calendars/'):-len('/events')]
            found = [c for c in calendars if c['id'] == wanted or (wanted == 'primary' and c.get('primary'))]
            if not found:
                return self.error(404, 'Not Found', 'NOT_FOUND')
            low, high = when(query.get('timeMin')), when(query.get('timeMax'))
            events = [e for e in found[0].get('events', [])
                      if (high is None or when(e['start']) < high) and (low is None or when(e['end']) > low)]
            if query.get('orderBy') == 'startTime':
                events.sort(key=lambda e: when(e['start']))
            return self.reply(200, {'kind': 'calendar#events', 'items': events})
        return self.error(404, 'no such Calendar API method: %s %s' % (method, path), 'NOT_FOUND')


def relative(value):
    """'+N' ('-N') is the date N days from (before) today, '+NTHH:MM:SS' that day's local time."""
    days, _, clock = value.partition('T')
    day = datetime.date.today() + datetime.timedelta(days=int(days))
    if not clock:
        return day.isoformat()
    return datetime.datetime.combine(day, datetime.time.fromisoformat(clock)).astimezone().isoformat()


def when(value):
    """An RFC 3339 time, or an event time {dateTime} / {date}, as UTC."""
    if value is None:
        return None
    if isinstance(value, dict):
        value = value.get('dateTime') or value['date'] + 'T00:00:00Z'
    t = datetime.datetime.fromisoformat(value.replace('Z', '+00:00'))
    return (t if t.tzinfo else t.astimezone()).astimezone(datetime.timezone.utc)


def serve(args):
    state = args.state or os.path.join(os.path.expanduser('~'), '.jallavik-google')
    cert, key = ensure_certificate(state)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    Handler.store = Store(args.data)
    Handler.tls = context
    server = ThreadingHTTPServer(('127.0.0.1', args.port), Handler)
    server.daemon_threads = True
    print('listening http://127.0.0.1:%d' % server.server_address[1], flush=True)
    server.serve_forever()


def signin(args):
    store = Store(args.data)
    if args.email not in store.accounts:
        sys.exit('no account %s in %s' % (args.email, args.data))
    settings = {}
    ini = os.path.join(args.profile, 'settings.ini')
    if os.path.exists(ini):
        with open(ini) as f:
            settings = dict(l.strip().split('=', 1) for l in f if '=' in l)
    node_id = str(uuid.uuid4())
    local = settings.get('ClientApplicationLocalDirectory') or args.profile
    folder = os.path.join(local, 'GoogleAuthStore', node_id)
    os.makedirs(folder, exist_ok=True)
    now = datetime.datetime.now()
    token = {'access_token': access_token(args.email), 'token_type': 'Bearer', 'expires_in': TOKEN_LIFETIME,
             'refresh_token': refresh_token(args.email),
             'scope': 'https://www.googleapis.com/auth/calendar.readonly https://www.googleapis.com/auth/contacts',
             'Issued': now.isoformat(), 'IssuedUtc': now.astimezone(datetime.timezone.utc).strftime('%Y-%m-%dT%H:%M:%SZ')}
    with open(os.path.join(folder, 'Google.Apis.Auth.OAuth2.Responses.TokenResponse-default'), 'w') as f:
        json.dump(token, f)
    nodes_file = os.path.join(args.profile, NODES_FILE)
    root = ET.parse(nodes_file).getroot() if os.path.exists(nodes_file) else ET.Element('Nodes')
    node = ET.SubElement(root, 'GOOGLESEARCHNODE')
    ET.SubElement(node, 'Email').text = args.email
    ET.SubElement(node, 'ID').text = node_id
    ET.ElementTree(root).write(nodes_file)
    print('signed in %s as node %s' % (args.email, node_id))


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    commands = parser.add_subparsers(dest='command', required=True)
    s = commands.add_parser('serve')
    s.add_argument('--data', required=True)
    s.add_argument('--port', type=int, default=0)
    s.add_argument('--state')
    s.set_defaults(run=serve)
    s = commands.add_parser('signin')
    s.add_argument('email')
    s.add_argument('--data', required=True)
    s.add_argument('--profile', required=True)
    s.set_defaults(run=signin)
    args = parser.parse_args()
    args.run(args)


if __name__ == '__main__':
    main()
