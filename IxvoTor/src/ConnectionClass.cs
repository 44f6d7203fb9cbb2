/*
 * Holds app-wide session settings in static fields that other classes read and overwrite directly.
 * ClassSQL reads strURL and sDb. MainPage builds its login address from strURL and, on logout,
 * resets sDb, strURL, strSchoolName, strWebURL and strUserType to empty strings, which the code
 * treats as "not set".
 */
using System;

namespace IxvoTor
{
    class ConnectionClass
    {
        private string db = "MobileAppDatabase";
        private string un = "MobileAppUser";
        private string password = "<password>";
        public static String strUserID;
        public static string strStudentID;
        public static string strUserName;
        public static string strMobileNo = "";
        public static string StudentName;
        public static string sDb = "";
        public static string strRecordID = "1";
        public static string strAcademicYearID;
        public static string strURL = "";
        public static string strWebURL = "";
        public static string strSchoolName = "";
        public static string strUserType = "";
        public static string strWSURL = "http://contoso.example/AndroidWebService/AndroidService.asmx";
    }
}
