/*
 * Shows the keyboard hint or the gamepad hint, matching the input device that UiModule reports.
 * UpdateView subscribes to device changes and applies the current device at once. OnDisable
 * unsubscribes only when module was set. Devices are told apart by substrings of their names.
 */
using Features.Modules;
using Features.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Features.Input
{
    public class InputHint : ModuleProvider<UiModule>
    {
        [SerializeField] protected GameObject keyHint;
        [SerializeField] protected GameObject padHint;

        protected override void UpdateView()
        {
            module.OnInputDeviceChange += OnDeviceChange;
            OnDeviceChange(module.InputDevice);
        }

        protected virtual void OnDeviceChange(InputDevice inputDevice)
        {
            // With no device, both hints are hidden.
            if (inputDevice == null) {
                keyHint.SetActive(false);
                padHint.SetActive(false);
            } else if (inputDevice.name.Contains("Keyboard")) {
                keyHint.SetActive(true);
                padHint.SetActive(false);
            } else if (inputDevice.name.Contains("Controller")) {
                keyHint.SetActive(false);
                padHint.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (module != null) {
                module.OnInputDeviceChange -= OnDeviceChange;
            }
        }
    }
}
