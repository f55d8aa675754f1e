#!/usr/bin/env python3
"""STAND-IN: not the vendor's servers. A local HTTPS server playing updates.example and
license.example for the plug-in (routes and fields as 002 Class1.cs, 003 BrireNoApp.cs and
CL_Account.cs call them).

Update routes serve a folder (--dir):
  <dir>/version.txt     the version check-version(-v2).php answers
  <dir>/files/...       the update files: {folder_update}/file-name.php lists them, each is served
  <dir>/BrireNo_setup.msi  the installer get-app-info.php's download_url points at (404 if absent)
Licence routes always refuse: success false with a message.

Usage: server.py --dir DIR --cert CERT --key KEY [--port 443]
"""
import argparse, json, os, ssl
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

UPDATES = "updates.example"
LICENSE = "license.example"
FOLDER = "/update"  # folder_update's path on this server


class Handler(BaseHTTPRequestHandler):
    def _send(self, code, body, ctype):
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def _json(self, obj, code=200):
        self._send(code, json.dumps(obj, ensure_ascii=False).encode("utf-8"), "application/json; charset=utf-8")

    def _version(self):
        try:
            with open(os.path.join(self.server.dir, "version.txt"), encoding="utf-8") as f:
                return f.read().strip()
        except OSError:
            return None

    def _route(self):
        host = (self.headers.get("Host") or "").split(":")[0].lower()
        path = self.path.split("?")[0]
        if self.command == "POST":
            self.rfile.read(int(self.headers.get("Content-Length") or 0))
        if host == LICENSE:
            # dang-nhap, refresh-token, update-is-online, reset-free, dang-xuat, dang-xuat-all, ...
            return self._json({"success": False, "msg": "Máy chủ bản quyền (stand-in) từ chối yêu cầu."})
        if host != UPDATES:
            return self._json({"success": False, "msg": "Không có máy chủ này."}, 404)
        if path in ("/api/check-version-v2.php", "/api/check-version.php"):
            v = self._version()
            if v is None:
                return self._json({"success": False, "msg": "Chưa có phiên bản trên máy chủ."})
            return self._json({"success": True, "msg": "", "version": v})
        if path == "/api/get-app-info.php":
            base = "https://" + UPDATES
            return self._json({"success": True, "msg": "", "app_info": {
                "download_url": base + "/download/BrireNo_setup.msi",
                "folder_update": base + FOLDER}})
        files = os.path.realpath(os.path.join(self.server.dir, "files"))
        if path == FOLDER + "/file-name.php":
            names = []
            for root, _, fs in os.walk(files):
                for n in fs:
                    names.append(os.path.relpath(os.path.join(root, n), files).replace(os.sep, "/"))
            return self._send(200, "\n".join(sorted(names)).encode("utf-8"), "text/plain; charset=utf-8")
        if path.startswith(FOLDER + "/"):
            target = os.path.realpath(os.path.join(files, path[len(FOLDER) + 1:]))
        elif path == "/download/BrireNo_setup.msi":
            target = os.path.join(self.server.dir, "BrireNo_setup.msi")
        else:
            target = None
        if target and (target.startswith(files + os.sep) or path.startswith("/download/")) and os.path.isfile(target):
            with open(target, "rb") as f:
                return self._send(200, f.read(), "application/octet-stream")
        self._send(404, b"Not found", "text/plain")

    do_GET = _route
    do_POST = _route


def main():
    p = argparse.ArgumentParser()
    p.add_argument("--dir", required=True)
    p.add_argument("--cert", required=True)
    p.add_argument("--key", required=True)
    p.add_argument("--port", type=int, default=443)
    a = p.parse_args()
    srv = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    srv.dir = os.path.abspath(a.dir)
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(a.cert, a.key)
    srv.socket = ctx.wrap_socket(srv.socket, server_side=True)
    srv.serve_forever()


if __name__ == "__main__":
    main()
