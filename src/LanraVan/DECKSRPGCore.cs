using System.IO;
using System.Windows;

namespace LanraVan
{
    /// <summary>
    /// Each stat below has a matching XP counter. AvailablePoints holds unspent points. Save and
    /// Load write and read nothing.
    /// </summary>
    public class DECKSRPGCore
    {
        public int XP;
        public int Level;

        public int Dexterity; // How dextrous is the person - push
        public int DexterityXP;
        public int E; // Electric - levitation
        public int EXP;

        public int Charisma; // How well liked is the player
        public int CharismaXP;
        public int Knowledge;
        public int KnowledgeXP;
        public int Stamina;//How much stamina does the player have.
        public int StaminaXP;
        public int AvailablePoints;

        public DECKSRPGCore()
        {

        }

        public void Save(StreamWriter in_sw)
        {
        }

        public void Load(StreamReader in_sr)
        {
        }

    }
}
