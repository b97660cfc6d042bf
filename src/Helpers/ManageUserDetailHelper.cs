/*
 * Stores the user record in the registry as encrypted JSON and reads it back the same way.
 * Activation and font download both depend on this round trip.
 */
using Newtonsoft.Json;
using System;
using System.Windows.Forms;

namespace FontProject.Helpers
{
    public class ManageUserDetailHelper
    {
        public static void ManageData(Entity.UserEntity registration, DateTime openDate, DateTime registrationDate)
        {
            try
            {
                // The passed object is changed in place before saving, so the caller also sees the
                // new dates.
                registration.OpenDate = openDate;
                registration.InstallationDate = registrationDate;

                string app_json = JsonConvert.SerializeObject(registration);
                string app_str = EncryptionDecryptionHelper.Encrypt(app_json);

                RegistryManager.UpdateRegistryValue(app_str);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Something went wrong, Please try again!");
            }
        }

        public static Entity.UserEntity GetUserDetails()
        {
            string filteredString = RegistryManager.GetRegistryValue();
            // If the stored value cannot be decrypted, Decrypt gives an empty string.
            // DeserializeObject then returns null, and that null is what callers receive as the
            // user.
            string decryptedRegistry = EncryptionDecryptionHelper.Decrypt(filteredString);
            return JsonConvert.DeserializeObject<Entity.UserEntity>(decryptedRegistry);
        }
    }
}
