/*
 * Defines an abstract base for buildings whose production, reversal, level-up and reset hooks all
 * default to doing nothing.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using static ClashOfClickers.UI.BuilderScreenController;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ClashOfClickers
{
    public abstract class Building
    {
        protected Building()
        {
        }

        #region Virtual Methods

        /// <summary>
        /// The body is empty, so a subclass that does not override this or any hook below gets no
        /// effect when it is called; cost defaults to null and strength to 0.
        /// </summary>
        public virtual void Produce(GameBuilderManager.BuildingType buildingType, int amount, CocDouble cost = null, int strengthInc = 0)
        {
        }

        public virtual void UnProduce(GameBuilderManager.BuildingType buildingType, int amount, CocDouble cost = null, int strengthDec = 0)
        {
        }

        public virtual void LevelUp()
        {
        }

        public virtual void Reset()
        {
        }
        #endregion
    }
}
