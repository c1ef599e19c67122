/*
 * A screen view that keeps lists of the canvases, ControlInputs and Toggles gathered from its own
 * hierarchy and switches their interactivity as a group. OnFinishedLoading must run first, because
 * it creates the lists that every other method reads. Controls can be added to or removed from the
 * tracked list by hand, or the list can be recomputed from the hierarchy. BlockInput and
 * RestoreBlockedInput bracket a period of disabled input by saving each control's previous state
 * and then restoring it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TaldeNor.Utils;

namespace TaldeNor.UI
{
    public abstract class ScreenView : MonoBehaviour
    {
        #region Private internal structures

        struct ControlInputStatus
        {
            public bool Active;
            public IControlInput Control;
            public Toggle ToggleControl;
        }

        #endregion
        
        #region Private attributes

        /// <summary>
        /// Filled by OnFinishedLoading and not rebuilt afterwards, unlike the control and toggle
        /// lists.
        /// </summary>
        List<Canvas> _screenCanvases;
        List<ControlInput> _controlInputs;
        List<Toggle> _toggles;
        /// <summary>
        /// Snapshots taken by BlockInput, then read and cleared by RestoreBlockedInput.
        /// </summary>
        Dictionary<Toggle, bool> _togglesState = new Dictionary<Toggle, bool>();
        Dictionary<IControlInput, bool> _controlInputsState = new Dictionary<IControlInput, bool>();

        #endregion
        
        #region Public/Internal methods
        
	    /// <summary>
	    /// Replaces all three lists, so any controls registered by hand before this call are
	    /// dropped.
	    /// </summary>
	    public void OnFinishedLoading(ScreenController screenControllerSource)
	    {
            _screenCanvases = new List<Canvas>();
            Scene.SearchForAllComponentsInHierarchy(gameObject, ref _screenCanvases);

            _controlInputs = new List<ControlInput>();
            Scene.SearchForAllComponentsInHierarchy(gameObject, ref _controlInputs);

            _toggles = new List<Toggle>();
            Scene.SearchForAllComponentsInHierarchy(gameObject, ref _toggles);
        }

        public List<Canvas> GetCanvasList()
        {
            return _screenCanvases;
        }

        /// <summary>
        /// Reuses a ControlInput already on the object or adds a new one, then tracks it. There is
        /// no duplicate check, so registering the same object twice lists it twice.
        /// </summary>
        public ControlInput RegisterAndCreateControlInput(GameObject objectToRegister)
        {
            ControlInput control = objectToRegister.GetComponent<ControlInput>();

            if (control == null)
            {
                control = objectToRegister.AddComponent<ControlInput>();
            }

            _controlInputs.Add(control);
            return control;
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, and Unity destroys the component once
        /// the current frame's update is over.
        /// </summary>
        public void UnregisterAndDestroyControlInput(GameObject objectToUnregister)
        {
            ControlInput control = objectToUnregister.GetComponent<ControlInput>();

            if (control != null)
            {
                _controlInputs.Remove(control);
                Destroy(control);
            }
        }

        /// <summary>
        /// Tracks every ControlInput on the object and its children, including inactive ones, and
        /// returns that same list to the caller.
        /// </summary>
        public List<ControlInput> RegisterControlInput(GameObject objectToRegister)
        {
            List<ControlInput> listInputFields = new List<ControlInput>();
            objectToRegister.GetComponentsInChildren<ControlInput>(true, listInputFields);

            for (int i = 0; i < listInputFields.Count; ++i)
            {
                ControlInput control = listInputFields[i];
                _controlInputs.Add(control);
            }

            return listInputFields;
        }

        /// <summary>
        /// Untracks the same set that RegisterControlInput would find, without destroying anything.
        /// </summary>
        public void UnregisterControlInput(GameObject objectToUnregister)
        {
            List<ControlInput> listInputFields = new List<ControlInput>();
            objectToUnregister.GetComponentsInChildren<ControlInput>(true, listInputFields);

            for (int i = 0; i < listInputFields.Count; ++i)
            {
                ControlInput control = listInputFields[i];
                _controlInputs.Remove(control);
            }
        }

        /// <summary>
        /// Rebuilds the control and toggle lists from the hierarchy, discarding controls registered
        /// from outside it; the canvas list is left as it was.
        /// </summary>
        public void RecomputeRegisteredControlInputs()
        {
            _controlInputs = new List<ControlInput>();
            Scene.SearchForAllComponentsInHierarchy(gameObject, ref _controlInputs);

            _toggles = new List<Toggle>();
            Scene.SearchForAllComponentsInHierarchy(gameObject, ref _toggles);
        }

        /// <summary>
        /// Sets the state directly without saving it. A later RestoreBlockedInput uses whatever
        /// snapshot BlockInput last took, or enables everything if there is none.
        /// </summary>
        public void SetControlsInputActive(bool bState)
        {
            foreach (IControlInput control in _controlInputs)
            {
                if (control != null)
                {
                    control.Enabled = bState;
                }
            }

            foreach (Toggle control in _toggles)
            {
                control.interactable = bState;
            }

        }
        
        public void EnableAllCanvas(bool enable)
        {
            foreach (Canvas canvas in _screenCanvases)
            {
                canvas.enabled = enable;
            }
        }

        /// <summary>
        /// Disables every tracked control and toggle after recording its previous state. Calls must
        /// pair with RestoreBlockedInput: a second BlockInput clears the snapshot first and then
        /// records states that are already disabled.
        /// </summary>
        public void BlockInput()
        {
            _controlInputsState.Clear();
            _togglesState.Clear();

            foreach (IControlInput control in _controlInputs)
            {
                if (control != null)
                {
                    // A control listed twice keeps the state seen on its first occurrence, before
                    // it was disabled.
                    if (!_controlInputsState.ContainsKey(control))
                    {
                        _controlInputsState.Add(control, control.Enabled);
                    }
                    control.Enabled = false;
                }
            }
            foreach (Toggle control in _toggles)
            {
                if (control != null)
                {
                    // Dictionary.Add throws on a toggle listed twice; the catch skips that repeat
                    // and keeps the first recorded state.
                    try
                    {
                        _togglesState.Add(control, control.interactable);
                        control.interactable = false;
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Puts each control and toggle back to its recorded state; anything without a record, such
        /// as a control registered after blocking, becomes enabled. For example, a button that was
        /// disabled before BlockInput stays disabled, while a newly registered one turns on.
        /// </summary>
        public void RestoreBlockedInput()

        {
            foreach (IControlInput control in _controlInputs)
            {
                if (control != null)
                {
                    if (_controlInputsState.ContainsKey(control))
                    {
                        control.Enabled = _controlInputsState[control];
                    }
                    else
                    {
                        control.Enabled = true;
                    }
                }
            }

            foreach (Toggle control in _toggles)
            {
                if (control != null)
                {
                    if (_togglesState.ContainsKey(control))
                    {
                        control.interactable = _togglesState[control];
                    }
                    else
                    {
                        control.interactable = true;
                    }
                }
            }

            _controlInputsState.Clear();
            _togglesState.Clear();
        }

        /// <summary>
        /// Returns false without changing anything when the object is null or has no Button.
        /// </summary>
        public static bool SetInteractableButton(GameObject button, bool enable)
        {
            if (button != null)
            {
                Button b = button.GetComponent<Button>();

                if (b != null)
                {
                    b.interactable = enable;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Also returns false for a null object or one without a Button, so false does not always
        /// mean a disabled button.
        /// </summary>
        public static bool IsButtonInteractable(GameObject button)
        {
            if (button != null)
            {
                Button b = button.GetComponent<Button>();

                if (b != null)
                {
                    return b.interactable;
                }
            }

            return false;
        }
           
        #endregion
    }
}
