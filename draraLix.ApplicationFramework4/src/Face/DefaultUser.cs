/*
 * Holds a user name and password pair; LogonFormViewModel fills it from configuration as the
 * default user.
 */
namespace draraLix.ApplicationFramework4.Face
{
        public class DefaultUser
        {
            public string Name { get; set; }
            public string Password { get; set; }

            public DefaultUser(){
            
            }
        }
	
}
