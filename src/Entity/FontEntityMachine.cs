/*
 * A font as a .jd file holds it: the font and the machine key it is bound to ("DEFAULT" for any).
 */
namespace FontProject.Entity
{
    public class FontEntityMachine : FontEntity
    {
        public string MachineKey { get; set; }
    }
}
