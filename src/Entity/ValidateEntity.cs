/*
 * What the web service is sent to check a key or to list the user's fonts.
 */
using System;

namespace FontProject.Entity
{
    public class ValidateEntity
    {
        public string Key { get; set; }
        public string MachineKey { get; set; }
        public Guid RegistrationID { get; set; }
    }
}
