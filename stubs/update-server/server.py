#!/usr/bin/python3
"""Stand-in for the vendor's update server (vendor-updates.example), which can't be had here.

An FTP server (Debian's python3-pyftpdlib) on 127.0.0.1 port 21 that serves the folder named on
its command line read-only, to the one login that the updater sends. Usage: server.py FOLDER
"""
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

# The login that OnlineUpdate sends under Mono: its domain and user, and OnlineUpdate.FtpPwd.
USER = "ftpuser@vendor-updates.example\\ftpuser"
PASSWORD = "<FTP_PASSWORD>"


class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        # The updater asks SIZE before it sends TYPE I; answer it in either mode.
        kept, self._current_type = self._current_type, "i"
        try:
            FTPHandler.ftp_SIZE(self, path)
        finally:
            self._current_type = kept


authorizer = DummyAuthorizer()
authorizer.add_user(USER, PASSWORD, sys.argv[1], perm="elr")
Handler.authorizer = authorizer
FTPServer(("127.0.0.1", 21), Handler).serve_forever()
