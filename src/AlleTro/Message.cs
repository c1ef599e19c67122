/*
 * Shows a native Android message with a single Ok button and raises OnComplete when it is closed;
 * OnComplete starts as a no-op, so raising it without subscribers is harmless.
 */
using UnityEngine;
using System;

namespace AlleTro {
    public class Message {

        public System.Action OnComplete = () => {};

        public static Message Create(string title, string content) {
            Message ctrl = new Message();

            AndroidMessage message = AndroidMessage.Create(title, content, "Ok");
            message.OnComplete += ctrl.OnMessageComplete;

            return ctrl;
        }

        public void OnMessageComplete() {
            OnComplete();
        }
    }
}
