/*
 * The outcome of a remote login: a success flag and the user's ID as a Guid.
 */
using System;

namespace ModelsMobileCore
{
    public class HorizonLoginResult
    {
        public bool Success { get; set; }
        public Guid UserID { get; set; }
    }
}
