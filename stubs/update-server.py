#!/usr/bin/env python3
"""Stand-in for the product web site: serves, on 127.0.0.1 only, the support page that names the
latest build and the build-dates file that flags versions with an update.

    python3 stubs/update-server.py --port 8765 --latest-build 2030-01-15 --flag-version 2026.12

Point the program at it with the site_url setting (http://127.0.0.1:8765).
"""
import argparse
import http.server

PRODUCT = "Java to Python Converter"


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8765)
    parser.add_argument("--latest-build", default="2026-12-14", help="date of the latest build (yyyy-mm-dd)")
    parser.add_argument("--flag-version", action="append", default=[],
                        help="first seven characters of a version that has an update")
    args = parser.parse_args()

    pages = {
        "/support.html": "<html><body><p>The current version of <b>%s</b> is 2026.12. "
                         "The latest build is %s.</p></body></html>" % (PRODUCT, args.latest_build),
        "/build-dates.txt": "".join("%s-0-0-%s *%s\r\n" % (v, args.latest_build, PRODUCT) for v in args.flag_version),
    }

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            body = pages.get(self.path)
            if body is None:
                self.send_error(404)
                return
            data = body.encode("utf-8")
            self.send_response(200)
            self.send_header("Content-Type", "text/html" if self.path.endswith(".html") else "text/plain")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)

        def log_message(self, format, *arguments):
            pass

    http.server.HTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
