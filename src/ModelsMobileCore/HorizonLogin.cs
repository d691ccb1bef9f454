namespace ModelsMobileCore
{
    /// <summary>
    /// The login saved on the device; the user ID is kept as a string.
    /// </summary>
    public class HorizonLogin
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string UserID { get; set; }
    }
}
