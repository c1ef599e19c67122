/*
 * Wraps a native two-button Android dialog and reports its answer as a bool: true only for the YES
 * result, false for any other.
 */
using UnityEngine;
using System;

namespace AlleTro {
    public class Dialog {

        /// <summary>
        /// Starts as a no-op, so a completed dialog with no subscriber does not throw.
        /// </summary>
        public System.Action<bool> OnComplete = (a) => { };

        public static Dialog Create(string title, string message, string yes, string no) {
            Dialog ctrl = new Dialog();

            AndroidDialog dialog = AndroidDialog.Create(title, message, yes, no);
            dialog.ActionComplete += ctrl.OnDialogComplete;

            return ctrl;
        }

        public void OnDialogComplete(AndroidDialogResult result) {
            if (result == AndroidDialogResult.YES) {
                OnComplete(true);
            } else {
                OnComplete(false);
            }
        }
    }
}
