/*
 * Event data for a power-up: its PoolObjType and the ShakeEffect parameters for the camera shake,
 * both stored as given in the constructor and read-only.
 */
using ClashOfClickers.Pooling;
using System;
using UnityEngine;

namespace ClashOfClickers.Event
{
    public class PowerUpEventArgs : EventArgs
    {
        private PoolObjType _powerUpType;
        private ShakeEffect.Parameters _cameraShakeParameters;

        public PowerUpEventArgs(PoolObjType type, ShakeEffect.Parameters cameraShakeParameters)
        {
            _powerUpType = type;
            _cameraShakeParameters = cameraShakeParameters;
        }

        public PoolObjType PowerUpType
        {
            get { return _powerUpType; }
        }

        public ShakeEffect.Parameters CameraShakeParameters
        {
            get { return _cameraShakeParameters; }
        }
    }
}
