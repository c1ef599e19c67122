/*
 * Pairs an offering document with the numeric ID of the crow that produced it, so the manager can
 * report both together.
 */
using UnityEngine;
using ClashOfClickers.Event;
using TaldeNor.Utils;
using TaldeNor.DesignPatterns;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Managers
{
    public class OfferingCrowData
    {
        /// <summary>
        /// The offer's definition, including prices and the per-payment values sent with analytics
        /// events.
        /// </summary>
        public DocOfferingCrow DocOffer;
        public int CrowId;

        public OfferingCrowData(DocOfferingCrow docOffering, int crowId)
        {
            this.DocOffer = docOffering;
            this.CrowId = crowId;
        }
    }
}
