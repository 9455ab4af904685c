# Loopback SMTP server for the e-mail tests, from Python's standard library (smtpd, Python <= 3.11).
# Listens on a free port of 127.0.0.1, prints that port, and writes each message it receives into
# <folder>/<n>/: "to" (the envelope recipients), "subject", "body", and each attachment by its name.
import email, email.policy, os, sys, warnings
warnings.simplefilter("ignore")
import asyncore, smtpd


class Sink(smtpd.SMTPServer):
    count = 0

    def process_message(self, peer, mailfrom, rcpttos, data, **kwargs):
        msg = email.message_from_bytes(data, policy=email.policy.default)
        Sink.count += 1
        folder = os.path.join(sys.argv[1], str(Sink.count))
        os.makedirs(folder + ".part")
        files = {"to": "\n".join(rcpttos), "subject": msg["subject"], "body": msg.get_body().get_content()}
        files.update((a.get_filename(), a.get_payload(decode=True)) for a in msg.iter_attachments())
        for name, content in files.items():
            with open(os.path.join(folder + ".part", name), "wb") as f:
                f.write(content if isinstance(content, bytes) else content.encode("utf-8"))
        os.rename(folder + ".part", folder)


server = Sink(("127.0.0.1", 0), None, decode_data=False)
print(server.socket.getsockname()[1], flush=True)
asyncore.loop()
