<html><body><h1>Demo School Two: login</h1>
<a href="Notices.aspx">Notices</a> <a href="tel:+10000000002">Call</a> <a href="mailto:office@two.contoso.example">Mail</a> <a href="https://api.whatsapp.com/send?phone=10000000002">WhatsApp</a>
<a href="https://meet.google.com/klm-nopq-rst">Meet</a> <a href="https://us05web.zoom.us/j/1000000002">Zoom</a> <a href="https://two.contoso.example/timetable/newwindow4610">Timetable</a> <a href="DirectLogin.aspx">Direct login</a>
<a href="download.ashx?file=Science.txt">Homework</a> <a href="parentappreportcalling.aspx?id=2">Report</a> <a href="pafeereceipt.aspx?id=2">Fee receipt</a> <a href="welcomeactivity.aspx">Not your institute?</a>
</body></html>
