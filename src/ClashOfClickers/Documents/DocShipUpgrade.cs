/*
 * Pairs a stage with a ship level through two plain pass-through properties.
 */
namespace ClashOfClickers.Documents
{
    public class DocShipUpgrade
    {
        private int _stage;
        private int _shipLevel;

        #region Getters and Setters

        public int Stage
        {
            get { return _stage; }
            set { _stage = value; }
        }
        public int ShipLevel
        {
            get { return _shipLevel; }
            set { _shipLevel = value; }
        }

        #endregion
    }
}
