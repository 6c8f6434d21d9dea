# Stand-in for a NetApp ONTAP storage system: python3 stubs/ontap.py PORT USER PASSWORD [DATA]
# answers an ONTAPI call with DATA's element of its name, the Nth for <tag>N</tag>.
import base64, sys, xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer

data = ET.parse((sys.argv + ['stubs/filer.xml'])[4]).getroot()
login = 'Basic ' + base64.b64encode(':'.join(sys.argv[2:4]).encode()).decode()


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.headers['Authorization'] != login:
            return self.send_error(401)
        api = ET.fromstring(self.rfile.read(int(self.headers['Content-Length'])))[0]
        name = api.tag.split('}')[1]
        results = '<results status="failed" reason="Unable to find API: %s"/>' % name
        for found in data.findall(name)[int(api.findtext('{*}tag') or 0):][:1]:
            results = '<results status="passed">%s</results>' % ''.join(ET.tostring(e, 'unicode') for e in found)
        self.send_response(200)
        self.end_headers()
        self.wfile.write(('<netapp version="1.20" xmlns="http://www.netapp.com/filer/admin">%s</netapp>' % results).encode())


HTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
