/*
 * Serializable authorization types: an empty AuthObject marker, and a Permissions set of
 * independent create, read, update and delete flags.
 */
using System;

namespace WcsShare.Authorization
{
    [Serializable]
    public class AuthObject
    {
    }

    [Serializable]
    public class Permissions
    {
        public bool Create { get; set; }

        public bool Read { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }
    }
}
