"""Stand-in update server for SFTP: Debian's asyncssh on loopback, serving one folder.
Usage: /usr/bin/python3 sftp_server.py PORT FOLDER
Logs in the user and plain password that src/LoginParameters*.xml hold."""
import asyncio, sys
import asyncssh

USER, PASSWORD = "update", "Upd8Pass"


class PasswordServer(asyncssh.SSHServer):
    def begin_auth(self, username):
        return True

    def password_auth_supported(self):
        return True

    def validate_password(self, username, password):
        return (username, password) == (USER, PASSWORD)


async def main(port, folder):
    await asyncssh.create_server(
        PasswordServer, "127.0.0.1", port,
        server_host_keys=[asyncssh.generate_private_key("ssh-ed25519")],
        sftp_factory=lambda chan: asyncssh.SFTPServer(chan, chroot=folder))
    await asyncio.Event().wait()


asyncio.run(main(int(sys.argv[1]), sys.argv[2]))
