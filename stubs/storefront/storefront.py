# Stand-in for StoreFront and its gateway (not part of the service) over stubs/farm.json: just enough of their web protocol for the service's StoreFront client.
"""Usage: storefront.py [store-port] [gateway-port] [cert] [key]

The store answers on plain HTTP at 127.0.0.1:<store-port>/Citrix/StoreWeb/ with explicit forms
and post-credentials sign-in; the gateway answers on TLS at localhost:<gateway-port> with /cgi/login,
/vpn/index.html and the same store behind it, signed in through GatewayAuth/Login. The farm file is
$STANDIN_FARM, else ../farm.json beside this script, read afresh on each request. State is kept in
memory only. One line per request goes to stdout; passwords are never logged.
"""
import argparse
import base64
import json
import os
import secrets
import ssl
import threading
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

STORE = "/Citrix/StoreWeb/"
FARM = os.environ.get("STANDIN_FARM") or os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "farm.json")

csrf_tokens = {}  # ASP.NET_SessionId -> CSRF token of that session
auth_ids = {}  # CtxsAuthId -> (user Name, session id, signed in through the gateway)
gateway_ids = {}  # NSC_AAAC -> user Name


def load_farm():
    with open(FARM, encoding="utf-8") as f:
        return json.load(f)


def find_user(farm, name, domain):
    """The farm user for "DOMAIN\\name", "name" with a domain, or a UPN; None if none."""
    if not name:
        return None
    qualified = name if "\\" in name or "@" in name or not domain else domain + "\\" + name
    return next((u for u in farm["users"] if qualified.lower() in (u["Name"].lower(), u["UPN"].lower())), None)


def authenticate(farm, name, domain, password):
    """(user, None) when the password is right and not expired, else (None, reason)."""
    user = find_user(farm, name, domain)
    if user is None or user["Password"] != password:
        return None, "wrong user name or password"
    if user["PasswordExpired"]:
        return None, "password expired"
    return user, None


def principals(user):
    return {p.lower() for p in [user["Name"], user["UPN"]] + user["Groups"] if p}


def meets(names, who):
    return any(n and n.lower() in who for n in names)


def group_access(farm, group_uids, who):
    """Delivery-group access: an access rule of one of the groups includes one of the principals."""
    return any(rule["DesktopGroupUid"] in group_uids and
               any(meets([u["Name"], u["UPN"]], who) for u in rule["IncludedUsers"])
               for rule in farm["accessPolicyRules"])


def resources(farm, user):
    """Resources the user may see: (id, name, description, session host DNS name or None)."""
    who = principals(user)
    hosts = {s["ServerName"]: s["DNSName"] for s in farm["servers"]}
    found = []
    for app in farm["applications"]:
        if not app["Enabled"]:
            continue
        if app["UserFilterEnabled"]:
            entitled = meets(app["AssociatedUserNames"], who)
        elif app["AssociatedApplicationGroupUids"]:
            entitled = any(group["Uid"] in app["AssociatedApplicationGroupUids"] and
                           (meets(group["AssociatedUserNames"], who) if group["UserFilterEnabled"]
                            else group_access(farm, app["AllAssociatedDesktopGroupUids"], who))
                           for group in farm["applicationGroups"])
        else:
            entitled = group_access(farm, app["AllAssociatedDesktopGroupUids"], who)
        if entitled:
            found.append((app["BrowserName"], app["DisplayName"], app["Description"],
                          hosts.get((app["ServerNames"] or [None])[0])))
    for rule in farm["entitlementPolicyRules"]:
        if (meets([n for u in rule["IncludedUsers"] for n in (u["Name"], u["UPN"])], who)
                if rule["IncludedUserFilterEnabled"] else group_access(farm, [rule["DesktopGroupUid"]], who)):
            machine = next((m for m in farm["machines"] if m["DesktopGroupUid"] == rule["DesktopGroupUid"]), None)
            found.append((rule["BrowserName"], rule["PublishedName"], rule["Description"], machine and machine["DNSName"]))
    for machine in farm["machines"]:
        if (machine["AllocationType"] == "Static" and machine["IsAssigned"] and
                user["UPN"].lower() in (u.lower() for u in machine["AssociatedUserUPN"])):
            found.append((machine["BrowserName"], machine["PublishedName"], "", machine["DNSName"]))
    return found


def resource_path(kind, resource_id, extension):
    return "Resources/%s/%s.%s" % (kind, base64.urlsafe_b64encode(resource_id.encode()).decode().rstrip("="), extension)


def ica_text(name, host, proxy_host):
    """The launch file: straight to the session host, or through the gateway with a ticket."""
    if proxy_host:
        address = ["Address=;40;STA01;" + secrets.token_hex(16).upper(), "SSLEnable=On", "SSLProxyHost=" + proxy_host]
    else:
        address = ["Address=" + host + ":1494"]
    lines = (["[WFClient]", "Version=2", "", "[ApplicationServers]", name + "=", "", "[" + name + "]"] + address +
             ["InitialProgram=#" + name, "TransportDriver=TCP/IP", "WinStationDriver=ICA 3.0",
              "LaunchReference=" + secrets.token_hex(16).upper(), ""])
    return "\r\n".join(lines)


class StoreHandler(BaseHTTPRequestHandler):
    """The store at /Citrix/StoreWeb/ on plain HTTP; the gateway subclass adds its own paths."""
    through_gateway = False
    server_version = "StandInStoreFront/1.0"

    def do_GET(self):
        self.note = ""
        self.set_cookies = []
        path = urlsplit(self.path).path
        self.cookies = dict(pair.strip().split("=", 1) for pair in self.headers.get("Cookie", "").split(";") if "=" in pair)
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        self.form = {k: v[0] for k, v in parse_qs(body, keep_blank_values=True).items()}
        try:
            self.route(path)
        except Exception as e:  # a broken farm file or a bug: answer, log and keep serving
            self.note = "error: %r" % e
            self.reply(500, "text/plain", "stand-in error\n")
        print("%s %s %s %s %d %s" % (time.strftime("%H:%M:%S"), "gateway" if self.through_gateway else "store",
                                     self.command, path, self.status, self.note), flush=True)

    do_POST = do_GET

    def log_message(self, format, *args):
        pass

    def reply(self, status, content_type, body, location=None):
        self.status = status
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Cache-Control", "no-cache")
        if location:
            self.send_header("Location", location)
        for cookie in self.set_cookies:
            self.send_header("Set-Cookie", cookie)
        self.end_headers()
        self.wfile.write(data)

    def set_cookie(self, name, value, path="/", extra=""):
        # Each pair ends with ';' so clients matching "(.+?)=(.+?);" find it.
        self.set_cookies.append("%s=%s; path=%s%s" % (name, value, path, extra))

    def route(self, path):
        if path != STORE.rstrip("/") and not path.startswith(STORE):
            return self.reply(404, "text/plain", "not found\n")
        self.store(path[len(STORE):])

    def store(self, endpoint):
        if endpoint == "":
            return self.reply(200, "text/html", "<html><body>Stand-in store</body></html>\n")
        if endpoint == "Home/Configuration":
            session = secrets.token_hex(12)
            csrf_tokens[session] = secrets.token_hex(16)
            self.set_cookie("CtxsDeviceId", "WR_" + secrets.token_hex(8))
            self.set_cookie("ASP.NET_SessionId", session, extra="; HttpOnly")
            self.set_cookie("CsrfToken", csrf_tokens[session])
            return self.reply(200, "application/xml", "<configuration store=\"%s\" />\n" % STORE)
        session = self.cookies.get("ASP.NET_SessionId")
        token = self.headers.get("Csrf-Token")
        if not token or token != self.cookies.get("CsrfToken") or token != csrf_tokens.get(session):
            self.note = "CSRF token missing or wrong"
            return self.reply(403, "text/plain", "CSRF token missing or wrong\n")
        if endpoint == "Authentication/GetAuthMethods":
            methods = ([("CitrixAGBasic", "GatewayAuth/Login")] if self.through_gateway else
                       [("ExplicitForms", "ExplicitAuth/Login"), ("PostCredentials", "PostCredentialsAuth/Login")])
            return self.reply(200, "application/xml", "<authMethods>%s</authMethods>\n" % "".join(
                '<method name="%s" url="%s" />' % m for m in methods))
        if endpoint in ("ExplicitAuth/Login", "ExplicitAuth/LoginAttempt", "PostCredentialsAuth/Login") and not self.through_gateway:
            return self.sign_in(endpoint, session)
        if endpoint == "GatewayAuth/Login" and self.through_gateway:
            return self.gateway_sign_in(session)
        signed_in = auth_ids.get(self.cookies.get("CtxsAuthId"))
        if signed_in is None or signed_in[1:] != (session, self.through_gateway):
            self.note = "not signed in"
            return self.reply(401, "text/plain", "not signed in\n")
        farm = load_farm()
        user = next(u for u in farm["users"] if u["Name"] == signed_in[0])
        visible = resources(farm, user)
        if endpoint == "Resources/List":
            self.note = "%d resources for %s" % (len(visible), user["Name"])
            return self.reply(200, "application/json", json.dumps({"resources": [
                {"id": rid, "name": name, "description": description,
                 "iconurl": resource_path("Image", rid, "png"), "launchurl": resource_path("LaunchIca", rid, "ica")} for rid, name, description, _ in visible]}))
        launched = next((r for r in visible if endpoint == resource_path("LaunchIca", r[0], "ica")), None)
        if launched is None:
            return self.reply(404, "text/plain", "no such resource\n")
        if launched[3] is None:
            self.note = "no machine for %s" % launched[1]
            return self.reply(503, "text/plain", "no machine available for this resource\n")
        self.note = "launch %s for %s" % (launched[1], user["Name"])
        return self.reply(200, "application/x-ica", ica_text(launched[1], launched[3],
                                                             self.headers.get("Host") if self.through_gateway else None))

    def sign_in(self, endpoint, session):
        if endpoint == "ExplicitAuth/Login":
            return self.reply(200, "application/xml",
                              '<loginForm postBack="ExplicitAuth/LoginAttempt">'
                              '<field name="username" /><field name="password" secret="true" /><field name="domain" />'
                              '</loginForm>\n')
        method = "explicit" if endpoint == "ExplicitAuth/LoginAttempt" else "post-credentials"
        name, domain = self.form.get("username", ""), self.form.get("domain", "")
        user, reason = authenticate(load_farm(), name, domain, self.form.get("password"))
        if user is None:
            self.note = "%s sign-in failed for %s (%s)" % (method, (domain + "\\" if domain else "") + name, reason)
            if method == "explicit":
                return self.reply(200, "application/xml", "<result><status>fail</status><message>%s</message></result>\n" % reason)
            return self.reply(403, "text/plain", "sign-in failed: %s\n" % reason)
        self.issue_auth_id(user["Name"], session)
        self.note = "%s sign-in succeeded for %s" % (method, user["Name"])
        return self.reply(200, "application/xml", "<result><status>success</status></result>\n")

    def gateway_sign_in(self, session):
        name = gateway_ids.get(self.cookies.get("NSC_AAAC"))
        if name is None:
            self.note = "gateway sign-in failed: no gateway session"
            return self.reply(403, "text/plain", "no gateway session\n")
        self.issue_auth_id(name, session)
        self.note = "gateway sign-in succeeded for %s" % name
        return self.reply(200, "application/xml", "<result><status>success</status></result>\n")

    def issue_auth_id(self, name, session):
        auth_id = secrets.token_hex(20)
        auth_ids[auth_id] = (name, session, self.through_gateway)
        self.set_cookie("CtxsAuthId", auth_id, path=STORE.rstrip("/"), extra="; HttpOnly")


class GatewayHandler(StoreHandler):
    """The gateway on TLS: its own sign-in, then the store behind it for gateway sessions only."""
    through_gateway = True
    login_page = "<html><body><form method=\"post\" action=\"/cgi/login\">%s</form></body></html>\n"

    def route(self, path):
        if path == "/cgi/login":
            name, domain = self.form.get("login", ""), self.form.get("domain", "")
            user, reason = authenticate(load_farm(), name, domain, self.form.get("passwd"))
            if user is None:
                self.note = "gateway login failed for %s (%s)" % ((domain + "\\" if domain else "") + name, reason)
                return self.reply(200, "text/html", self.login_page % "Incorrect credentials. Try again.")
            nsc = secrets.token_hex(24)
            gateway_ids[nsc] = user["Name"]
            self.set_cookie("NSC_AAAC", nsc, extra="; Secure; HttpOnly")
            self.note = "gateway login succeeded for %s" % user["Name"]
            return self.reply(302, "text/html", "", location="/vpn/index.html")
        signed_in = self.cookies.get("NSC_AAAC") in gateway_ids
        if path == "/vpn/index.html":
            if signed_in:
                return self.reply(302, "text/html", "", location=STORE)
            return self.reply(200, "text/html", self.login_page % "")
        if path.startswith(STORE.rstrip("/")) and not signed_in:
            self.note = "no gateway session"
            return self.reply(403, "text/plain", "no gateway session\n")
        StoreHandler.route(self, path)


def main():
    parser = argparse.ArgumentParser(description="Stand-in StoreFront store and gateway over stubs/farm.json.")
    parser.add_argument("store_port", nargs="?", type=int, default=8085)
    parser.add_argument("gateway_port", nargs="?", type=int, default=8443)
    parser.add_argument("cert", nargs="?", default="/tmp/standin-storefront/localhost.crt")
    parser.add_argument("key", nargs="?", default="/tmp/standin-storefront/localhost.key")
    args = parser.parse_args()
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(args.cert, args.key)
    store = ThreadingHTTPServer(("127.0.0.1", args.store_port), StoreHandler)
    gateway = ThreadingHTTPServer(("127.0.0.1", args.gateway_port), GatewayHandler)
    # The handshake runs in the request thread, so a stalled client cannot hold up accept.
    gateway.socket = context.wrap_socket(gateway.socket, server_side=True, do_handshake_on_connect=False)
    threading.Thread(target=store.serve_forever, daemon=True).start()
    print("store http://127.0.0.1:%d%s, gateway https://localhost:%d/, farm %s" % (
        args.store_port, STORE, args.gateway_port, os.path.abspath(FARM)), flush=True)
    gateway.serve_forever()


if __name__ == "__main__":
    main()
