"""Stand-in for the planroom list server: answers a GET for /APR.xml with
stubs/APR.xml on 127.0.0.1, also when asked as a proxy (absolute URL in the
request line), as the program reaches it through its proxy setting.
Usage: python3 aprserver.py PORT"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit

XML = os.path.join(os.path.dirname(os.path.abspath(__file__)), "APR.xml")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        if urlsplit(self.path).path != "/APR.xml":
            self.send_error(404)
            return
        with open(XML, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
