/*
 * Event data for a power-up use: which PowerupManager.PowerupList entry, its 2D position, whether
 * the player triggered it and the deck index. All four have setters, so any holder of the instance
 * can rewrite them after construction.
 */
using ClashOfClickers.Managers;
using System;
using UnityEngine;

namespace ClashOfClickers.Event
{
    public class PowerupManagerEventArgs : EventArgs
    {
        private PowerupManager.PowerupList _powerupIndex;
        private Vector2 _powerupPosition;
        private bool _isPlayer;
        private int _deckInd;

        public PowerupManagerEventArgs(PowerupManager.PowerupList powerupIndex, Vector2 position, bool isPlayer, int deckInd)
        {
            _powerupIndex = powerupIndex;
            _powerupPosition = position;
            _isPlayer = isPlayer;
            _deckInd = deckInd;
        }

        /// <summary>
        /// Exposes the value passed as the constructor's powerupIndex argument.
        /// </summary>
        public PowerupManager.PowerupList PowerUp
        {
            get { return _powerupIndex; }
            set { _powerupIndex = value; }
        }

        public Vector2 PowerupPosition
        {
            get { return _powerupPosition; }
            set { _powerupPosition = value; }
        }

        public bool IsPlayer
        {
            get { return _isPlayer; }
            set { _isPlayer = value; }
        }

        public int DeckInd
        {
            get { return _deckInd; }
            set { _deckInd = value; }
        }
    }
}
