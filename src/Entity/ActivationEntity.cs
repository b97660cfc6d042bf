/*
 * A plain data object holding the activation flag and the number of trial days left.
 */
namespace FontProject.Entity
{
    public class ActivationEntity
    {
        public bool IsActivated { get; set; }
        public int TrailRemaingDays { get; set; }
    }
}
