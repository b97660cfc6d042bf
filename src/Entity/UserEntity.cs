/*
 * The user record kept encrypted in the registry.
 */
using System;

namespace FontProject.Entity
{
    public class UserEntity
    {
        public bool IsActivated { get; set; }
        public string MachineKey { get; set; }
        public Guid RegistrationID { get; set; }
        public DateTime OpenDate { get; set; }
        public DateTime InstallationDate { get; set; }
    }
}
