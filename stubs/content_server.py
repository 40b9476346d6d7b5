#!/usr/bin/env python3
"""Stand-in for the content server (a game's server): serves stubs/content/ on 127.0.0.1 with
Python's http.server, in 16 KiB pieces a tenth of a second apart, as over a slow network.
Usage: content_server.py [port]   (default 8765, the port of src/StreamingAssets/APIConfig.json)"""
import functools, http.server, os, sys, time


class Handler(http.server.SimpleHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # serves the next request on a connection that the client keeps

    def copyfile(self, source, outputfile):
        while chunk := source.read(16384):
            outputfile.write(chunk)
            outputfile.flush()
            time.sleep(0.1)

    def log_message(self, *args):
        pass


folder = os.path.join(os.path.dirname(os.path.abspath(__file__)), "content")
port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder)).serve_forever()
