namespace ClashOfClickers.Documents
{
    /// <summary>
    /// Heroes the enemy brings to one stage; Level and Ranks go with Heroes position by position.
    /// </summary>
    public class DocEnemyHeroes
    {
        /// <summary>
        /// 0-based: the sheet's stage 1 is stored as 0.
        /// </summary>
        public int Stage { get; set; }
        public int[] Heroes { get; set; }
        public int[] Level { get; set; }
        public int[] Ranks { get; set; }
    }
}
