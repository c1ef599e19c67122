/*
 * Schedules timed special offers. Init pairs each economy offer definition with the user's saved
 * record at the same index, padding the saved list so the two line up, then starts a coroutine
 * that polls once per second. Each poll first tries to start the head of the user's pending queue.
 * It then stops offers whose time is up or that became inactive or locked, and starts or enqueues
 * due offers, earliest first. RunningOffer changes through SetRunningSpecialOffer, which raises
 * the static change event, and purchases reported by PurchasesManager end the running offer early
 * and count the buy.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Tutorial;
using TaldeNor.DesignPatterns;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class EventManager : Singleton<EventManager>
    {
        public delegate void OnSpecialOfferChangeHandler(object sender, EventArgs e);
        /// <summary>
        /// Static, so listeners subscribe without holding the instance; it is raised with null
        /// EventArgs whenever SetRunningSpecialOffer assigns RunningOffer, including when it is
        /// cleared to null.
        /// </summary>
        public static event OnSpecialOfferChangeHandler OnSpecialOfferChange;

        /// <summary>
        /// Null while no offer runs; CanBeStarted refuses to start an offer while this is set.
        /// </summary>
        public ISpecialOffer RunningOffer { get; private set; }

        /// <summary>
        /// Built in economy order; handlers index it directly by DocSpecialOffer.Id and by pending
        /// queue entries, so those values act as positions in this list.
        /// </summary>
        List<SpecialOffer> _specialOffers;

        private void Start()
        {
            // Removing before adding keeps the handler registered only once.
            Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven -= SpecialOfferGivenHandler;
            Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven += SpecialOfferGivenHandler;
        }

        private void OnDestroy()
        {
            // The singleton may already be gone during teardown, so unsubscribing is skipped then.
            if (Singleton<PurchasesManager>.Instance != null)
            {
                Singleton<PurchasesManager>.Instance.OnSpecialOfferGiven -= SpecialOfferGivenHandler;
            }
        }

        public void Init()
        {
            // Appends empty OfferData records until there is one per economy offer, so the index
            // loop below finds a record for each; e.g. 3 saved records and 5 offers adds two, and
            // extra saved records are left as they are.
            while (Singleton<UserManager>.Instance.SpecialOffersStatus.OffersData.Count < Singleton<EconomyManager>.Instance.GetSpecialOffersCount())
            {
                var addedOfferData = new ClashOfClickers.Documents.User.SpecialOffers.OfferData();
                Singleton<UserManager>.Instance.SpecialOffersStatus.OffersData.Add(addedOfferData);
            }

            _specialOffers = new List<SpecialOffer>();
            for (int i = 0; i < Singleton<EconomyManager>.Instance.GetSpecialOffersCount(); i++)
            {
                var offerDoc = Singleton<EconomyManager>.Instance.GetSpecialOffer(i);
                var offerData = Singleton<UserManager>.Instance.SpecialOffersStatus.OffersData[i];
                var offer = new SpecialOffer(offerDoc, offerData);
                _specialOffers.Add(offer);
            }

            // If several records look running, the last one in list order wins; the property is
            // set directly, so no change event fires here.
            foreach (var offer in _specialOffers)
            {
                if (offer.IsRunning())
                {
                    RunningOffer = offer;
                }
            }

            // Stopping this component's coroutines first means a repeated Init restarts the
            // polling loop instead of running a second copy.
            StopAllCoroutines();
            StartCoroutine(CheckSpecialOffersCoroutine());
        }

        /// <summary>
        /// True while the cooldown after the most recent offer end has not passed; e.g. last end
        /// 12:00 with a 30-minute gap gives true until 12:30. With no offer ever ended it is false.
        /// </summary>
        public bool AreOffersInRestTime()
        {
            var lastTimeOfferEnded = Singleton<UserManager>.Instance.SpecialOffersStatus.LastTimeOfferEnded;
            var now = TimeUtil.Instance.Now();
            float SpecialOffersMinutesBetweenOffers = EconomyManager.GlobalParameters.SpecialOffersMinutesBetweenOffers;
            return lastTimeOfferEnded != null && lastTimeOfferEnded.Value.AddMinutes(SpecialOffersMinutesBetweenOffers) > now;
        }

        /// <summary>
        /// Returns now during a tutorial and the end of the cooldown while resting. Otherwise it
        /// returns the running offer's end plus the gap, or the later earliest due start of the
        /// active unlocked offers when the queue is empty. E.g. start 10:00, duration 60 and gap 30
        /// give 11:30, and an offer due at 12:00 moves it to 12:00.
        /// </summary>
        public DateTime GetNextOfferStartTime()
        {
            if (Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial)
            {
                return TimeUtil.Instance.Now();
            }

            if (AreOffersInRestTime())
            {
                DateTime? nextStart = Singleton<UserManager>.Instance.SpecialOffersStatus.LastTimeOfferEnded == null ? (DateTime?)null :
                Singleton<UserManager>.Instance.SpecialOffersStatus.LastTimeOfferEnded.Value.AddMinutes(EconomyManager.GlobalParameters.SpecialOffersMinutesBetweenOffers);

                return nextStart ?? TimeUtil.Instance.Now();
            }

            // With nothing running this begins at now; otherwise it is start plus duration plus
            // the cooldown gap, the earliest moment a following offer may begin.
            var runningEnd = RunningOffer == null ? TimeUtil.Instance.Now() : RunningOffer.Data.LastTimeStarted.Value.AddMinutes(RunningOffer.Doc.MinutesDuration + EconomyManager.GlobalParameters.SpecialOffersMinutesBetweenOffers);
            // Offer due dates are scanned only while the pending queue is empty.
            if (Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Count == 0)
            {
                DateTime? nextPendingOfferStart = null;
                foreach (var offer in _specialOffers)
                {
                    if (offer.IsActive() && offer.IsUnlocked())
                    {
                        var nextOfferStart = offer.GetNextStartDate();
                        if (nextOfferStart != null)
                        {
                            if (nextPendingOfferStart == null || nextPendingOfferStart > nextOfferStart)
                            {
                                nextPendingOfferStart = nextOfferStart;
                            }
                        }
                    }
                }
                
                // When no active, unlocked offer has a start date, runningEnd is kept as it is.
                runningEnd = nextPendingOfferStart == null || runningEnd > nextPendingOfferStart.Value ? runningEnd : nextPendingOfferStart.Value;
            }

            return runningEnd;
        }

        /// <summary>
        /// A purchase ends the offer at once if it is running; Stop(true) records now as its end,
        /// which starts the cooldown. Buys is raised last, so on the first purchase
        /// HasUserPurchasedAnySpecialOffer still sees zero buys and the queue reorder takes place.
        /// </summary>
        void SpecialOfferGivenHandler(PurchasesManager purchaseManager, DocSpecialOffer offerDoc)
        {
            var offer = _specialOffers[offerDoc.Id];
            if (offer.IsRunning())
            {
                offer.Stop(true);
            }

            Singleton<EventManager>.Instance.UpdateOfferOrderIfNeccessary(offerDoc);

            offer.Data.Buys++;
        }

        /// <summary>
        /// The pending list is fetched once and reused on every tick; the reorder step clears and
        /// refills that same list rather than assigning a new one.
        /// </summary>
        IEnumerator CheckSpecialOffersCoroutine()
        {
            var pendingOffers = Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers;
            while (true)
            {
                // The queue is handled before scheduled offers, and StartOrEnqueueOffersInOrder
                // only starts an offer when the queue is empty.
                CheckPendingOffers(pendingOffers);
                CheckOffers();
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Only the head of the queue is looked at per call. It is dropped if it became inactive or
        /// locked, started and dropped if nothing blocks starting, and otherwise left to wait for a
        /// later tick.
        /// </summary>
        void CheckPendingOffers(List<int> pendingOffers)
        {
            if (pendingOffers.Count > 0)
            {
                var offer = _specialOffers[pendingOffers[0]];

                if (!offer.IsActive() || !offer.IsUnlocked())
                {
                    pendingOffers.RemoveAt(0);
                }
                else if (offer.CanBeStarted())
                {
                    offer.Start();
                    pendingOffers.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Collects due offers that are not running and not already queued, stopping expired
        /// running offers along the way.
        /// </summary>
        void CheckOffers()
        {
            var offers = new List<SpecialOffer>();
            foreach (var offer in _specialOffers)
            {
                // A running offer that turned inactive or locked is stopped and the whole pass
                // ends here, so nothing else is stopped, started or queued until the next tick.
                if (offer.IsRunning() && (!offer.IsActive() || !offer.IsUnlocked()))
                {
                    offer.Stop(false);
                    return;
                }

                if (offer.IsActive() && offer.IsUnlocked())
                {
                    if (offer.IsRunning())
                    {
                        if (offer.ShouldBeStopped())
                        {
                            offer.Stop(false);
                        }
                    }
                    else if (offer.ShouldBeStarted() && !offer.IsPending())
                    {
                        offers.Add(offer);
                    }
                }
            }

            StartOrEnqueueOffersInOrder(offers);
        }

        /// <summary>
        /// Repeatedly takes the remaining offer with the earliest next start date. It starts that
        /// offer if the slot is free and the queue is empty, else appends it to the pending queue.
        /// Once one starts, RunningOffer is set, so the later picks are queued in date order; e.g.
        /// offers due 10:05 and 10:00 with a free slot start the 10:00 one and enqueue the other.
        /// </summary>
        void StartOrEnqueueOffersInOrder(List<SpecialOffer> offers)
        {
            while (offers.Count > 0)
            {
                var index = 0;
                for (int i = 0; i < offers.Count; i++)
                {
                    var currentOfferStart = offers[i].GetNextStartDate();
                    // Offers without a date never replace the current pick, and ties keep the
                    // earlier list position.
                    if (currentOfferStart != null && offers[index].GetNextStartDate() != null && currentOfferStart < offers[index].GetNextStartDate())
                    {
                        index = i;
                    }
                }

                var offer = offers[index];

                if (offer.CanBeStarted() && Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Count <= 0)
                {
                    offer.Start();
                }
                else
                {
                    offer.Enqueue();
                }

                offers.RemoveAt(index);
            }
        }

        /// <summary>
        /// Every later change of RunningOffer goes through here, so listeners hear about each start
        /// and stop.
        /// </summary>
        void SetRunningSpecialOffer(SpecialOffer runningOffer)
        {
            RunningOffer = runningOffer;
            NotifySpecialOfferChange();
        }

        void NotifySpecialOfferChange()
        {
            if (OnSpecialOfferChange != null)
            {
                OnSpecialOfferChange(this, null);
            }
        }

        /// <summary>
        /// Until the first purchase is counted, buying an offer replaces the whole pending queue
        /// with that offer's NewOfferOrder; once any buy exists, the queue is left alone.
        /// </summary>
        void UpdateOfferOrderIfNeccessary(DocSpecialOffer purchasedOfferDoc)
        {
            if (!HasUserPurchasedAnySpecialOffer())
            {
                Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Clear();
                foreach (var offerNumber in purchasedOfferDoc.NewOfferOrder)
                {
                    Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Add(offerNumber);
                }
            }
        }

        bool HasUserPurchasedAnySpecialOffer()
        {
            foreach (var offer in _specialOffers)
            {
                if (offer.Data.Buys > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Public view of an offer; the implementing class is private, so outside code reads only
        /// the definition and the user record.
        /// </summary>
        public interface ISpecialOffer
        {
            DocSpecialOffer Doc { get; }
            ClashOfClickers.Documents.User.SpecialOffers.OfferData Data { get; }
        }

        /// <summary>
        /// Wraps one offer definition together with the user's saved record, writing all timestamps
        /// from TimeUtil into that record.
        /// </summary>
        class SpecialOffer : ISpecialOffer
        {
            public SpecialOffer(DocSpecialOffer doc, ClashOfClickers.Documents.User.SpecialOffers.OfferData data)
            {
                Doc = doc;
                Data = data;
            }

            public DocSpecialOffer Doc { get; private set; }
            public ClashOfClickers.Documents.User.SpecialOffers.OfferData Data { get; private set; }

            public bool IsActive()
            {
                return Doc.Active;
            }

            /// <summary>
            /// Has a side effect: the first call after the record stage reaches MinStage stamps
            /// UnlockedTime, which starts the first-appearance wait. It then stays unlocked while
            /// MaxBuys is zero or less, or above Buys; e.g. MaxBuys 2 with 2 buys returns false.
            /// </summary>
            public bool IsUnlocked()
            {
                if (Data.UnlockedTime == null && Singleton<UserManager>.Instance.RecordStage >= Doc.MinStage)
                {
                    Data.UnlockedTime = TimeUtil.Instance.Now();
                }

                return Data.UnlockedTime != null && (Doc.MaxBuys <= 0 || Doc.MaxBuys > Data.Buys);
            }

            public bool IsRunning()
            {
                // Running means started and not ended since, either with no end yet or with the
                // start later than the end.
                return Data.LastTimeStarted != null && (Data.LastTimeEnded != null && Data.LastTimeStarted > Data.LastTimeEnded || Data.LastTimeEnded == null);
            }

            /// <summary>
            /// Due for a first run MinutesFirstTime after unlock, or for a repeat MinutesNextTime
            /// after the last end; e.g. unlocked at 9:00 with MinutesFirstTime 15 is due from 9:15.
            /// </summary>
            public bool ShouldBeStarted()
            {
                if (Data.LastTimeStarted == null && Data.UnlockedTime.GetValueOrDefault().AddMinutes(Doc.MinutesFirstTime) <= TimeUtil.Instance.Now())
                {
                    return true;
                }

                if (Data.LastTimeStarted != null && Data.LastTimeEnded != null && Data.LastTimeEnded.GetValueOrDefault().AddMinutes(Doc.MinutesNextTime) <= TimeUtil.Instance.Now())
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Same two rules as ShouldBeStarted but returning the date; it is null while the offer
            /// is started and not yet ended.
            /// </summary>
            public DateTime? GetNextStartDate()
            {
                if (Data.LastTimeStarted == null)
                {
                    return Data.UnlockedTime.Value.AddMinutes(Doc.MinutesFirstTime);
                }

                if (Data.LastTimeStarted != null && Data.LastTimeEnded != null)
                {
                    return Data.LastTimeEnded.Value.AddMinutes(Doc.MinutesNextTime);
                }

                return null;
            }

            public bool CanBeStarted()
            {
                // Starting is blocked while any offer runs, during the cooldown after the last
                // end, and during any tutorial.
                return Singleton<EventManager>.Instance.RunningOffer == null && !Singleton<EventManager>.Instance.AreOffersInRestTime() && !Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial;
            }

            /// <summary>
            /// Stamps the start, makes this the running offer, which raises the change event, and
            /// flags the shop alert; an offer that is not unlocked is left untouched.
            /// </summary>
            public void Start()
            {
                if (!IsUnlocked())
                {
                    return;
                }

                Data.LastTimeStarted = TimeUtil.Instance.Now();
                Singleton<EventManager>.Instance.SetRunningSpecialOffer(this);
                Singleton<UserManager>.Instance.ShouldShowAlertOfPackInShop = true;
            }

            public bool ShouldBeStopped()
            {
                return IsRunning() && Data.LastTimeStarted.GetValueOrDefault().AddMinutes(Doc.MinutesDuration) <= TimeUtil.Instance.Now();
            }

            /// <summary>
            /// A bought offer ends now. Otherwise the end is recorded as start plus duration, so
            /// the cooldown counts from the scheduled end even when the poll notices late; e.g.
            /// start 10:00, duration 60, stopped at 11:00:01 records 11:00.
            /// </summary>
            public void Stop(bool bought)
            {
                if (Data.UnlockedTime == null)
                {
                    return;
                }

                if (bought)
                {
                    Data.LastTimeEnded = TimeUtil.Instance.Now();
                }
                else
                {
                    Data.LastTimeEnded = Data.LastTimeStarted.GetValueOrDefault().AddMinutes(Doc.MinutesDuration);
                }

                // The shared last-end time only ever moves forward, so an earlier end recorded
                // later cannot shorten the cooldown.
                if (Data.LastTimeEnded != null && Data.LastTimeEnded > Singleton<UserManager>.Instance.SpecialOffersStatus.LastTimeOfferEnded.GetValueOrDefault())
                {
                    Singleton<UserManager>.Instance.SpecialOffersStatus.LastTimeOfferEnded = Data.LastTimeEnded;
                }

                Singleton<EventManager>.Instance.SetRunningSpecialOffer(null);
            }

            public bool IsPending()
            {
                return Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Contains(Doc.Id);
            }

            /// <summary>
            /// Appends without a duplicate check; CheckOffers uses IsPending to avoid collecting an
            /// offer that is already queued.
            /// </summary>
            public void Enqueue()
            {
                Singleton<UserManager>.Instance.SpecialOffersStatus.PendingOffers.Add(Doc.Id);
            }
        }
    }
}
