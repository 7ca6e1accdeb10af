using System;

namespace CardReader
{
    /// <summary>
    /// User record; the three finger fields hold enrolled finger indexes from 1 to 10, and CardID
    /// is meant to be unique.
    /// </summary>
    public class Z65FUser
    {
        public String UserName;      //user name
        public uint iCardID;
        public String CardID;        //Card ID,it is unique
        public ushort Finger1;       //Finger1, 1-10
        public ushort Finger2;    
        public ushort Finger3;
        public ushort IdType;         //IDType,  1--- user, 2--- manager, 3 Special User
    };
}
