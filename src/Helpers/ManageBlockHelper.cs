/*
 * Always reports a user as not blocked, whatever user is passed.
 */
namespace FontProject.Helpers
{
    public class ManageBlockHelper
    {
        public static bool CheckIsBlock(Entity.UserEntity user)
        {
            return false;
        }
    }
}
