<html><body><h1>Notices</h1><a href="EmpAppLogin.aspx">Back to login</a></body></html>
