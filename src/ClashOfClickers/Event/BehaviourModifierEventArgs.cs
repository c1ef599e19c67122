/*
 * Generic event data pairing the change applied to a set of values with the resulting values, both
 * of type T and fixed at construction.
 */
using System;
using UnityEngine;

namespace ClashOfClickers.Event
{
    public class BehaviourModifierEventArgs<T> : EventArgs
    {
        private T _deltaValues;
        private T _finalValues;

        public BehaviourModifierEventArgs(T deltaValues, T finalValues)
        {
            _deltaValues = deltaValues;
            _finalValues = finalValues;
        }

        public T FinalValues
        {
            get { return _finalValues; }
        }

        public T DeltaValues
        {
            get { return _deltaValues; }
        }
    }
}
