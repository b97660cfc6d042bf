/*
 * Activates the stored user by sending the joined key parts to the web API with the user's machine
 * key and registration ID. On success, it writes the user record back to the registry, encrypted,
 * with IsActivated set.
 */
using FontProject.Entity;
using Newtonsoft.Json;

namespace FontProject.Helpers
{
    public class ActivationHelper
    {
        public static bool Activate(string key1, string key2, string key3, string key4)
        {
            var validateEntity = new ValidateEntity();
            // The parts are joined with no separator, so "12", "34", "56" and "78" become
            // "12345678".
            validateEntity.Key = string.Format("{0}{1}{2}{3}", key1, key2, key3, key4);

            var user = ManageUserDetailHelper.GetUserDetails();

            // An already activated user is not sent again, and the method returns false for it.
            if (!user.IsActivated)
            {
                validateEntity.MachineKey = user.MachineKey;
                validateEntity.RegistrationID = user.RegistrationID;

                var isActivated = WebApiManager.Validate<ValidateEntity>(validateEntity);
                if (isActivated)
                {
                    user.IsActivated = true;

                    string user_json = JsonConvert.SerializeObject(user);
                    string user_str = EncryptionDecryptionHelper.Encrypt(user_json);

                    RegistryManager.UpdateRegistryValue(user_str);
                    return true;
                }
            }
            return false;
        }

    }
}
