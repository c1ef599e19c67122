/*
 * Serializable hero record whose three skill slots, each an id and a type, are read by index
 * through the two lookup methods.
 */
namespace ClashOfClickers.Documents
{
    using System;

    [Serializable]
    public class DocHero
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public int Arquetype { get; set; }
        /// <summary>
        /// Constant 3, matching the three slots.
        /// </summary>
        public int SkillsCount { get { return 3; } }
        public int Skill1 { get; set; }
        public int Skill1Type { get; set; }
        public int Skill2 { get; set; }
        public int Skill2Type { get; set; }
        public int Skill3 { get; set; }
        public int Skill3Type { get; set; }
        public bool IsPremium { get; set; }
        public int Tier { get; set; }
        public int Weight { get; set; }

        /// <summary>
        /// Index 0, 1 or 2 picks Skill1Type, Skill2Type or Skill3Type; any other index, such as 3
        /// or -1, returns -1.
        /// </summary>
        public int GetSkillType(int index)
        {
            switch (index)
            {
                case 0: return Skill1Type;
                case 1: return Skill2Type;
                case 2: return Skill3Type;
            }

            return -1;
        }

        /// <summary>
        /// Same mapping for skill ids; index 1 gives Skill2.
        /// </summary>
        public int GetSkillId(int index)
        {
            switch (index)
            {
                case 0: return Skill1;
                case 1: return Skill2;
                case 2: return Skill3;
            }

            return -1;
        }
    }
}
