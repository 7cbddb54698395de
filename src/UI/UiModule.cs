/*
 * Keeps a stack of windows. Windows are loaded by their WindowInfo name, pushed onto windowHistory
 * and opened, and the top one is tracked as CurrentWindow, whose setter moves focus between
 * windows. The module also enables the PlayerInput controls and reports the last non-mouse device
 * that pressed any button. Every scene load drops the current window and clears the loader and the
 * history, and scene 0 opens the start cutscene.
 */
using System;
using System.Threading.Tasks;
using Features.Loading;
using Features.Modules;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.SceneManagement;

namespace Features.UI
{
    public sealed class UiModule : AbstractModule
    {
        private readonly ObjectLoader<Window> loader = new(50);
        private readonly System.Collections.Generic.Stack<Window> windowHistory = new();
        private InputDevice inputDevice;
        private Window current;

        private Window CurrentWindow
        {
            get => current;
            set
            {
                if (current != value)
                {
                    current?.Focus(false);

                    current = value;

                    current?.Focus(true);
                }
            }
        }

        public PlayerInput Controls;
        public  int SelectIndex { get; set; }
        public  InputDevice InputDevice
        {
            get => inputDevice;
            set
            {
                // Devices whose name contains "Mouse" are ignored, so the reported device stays
                // the last other one used.
                if (inputDevice == value || value.name.Contains("Mouse"))
                {
                    return;
                }
                inputDevice = value;
                OnInputDeviceChange(value);
            }
        }
        
        public event Action<InputDevice> OnInputDeviceChange = _ => { };
        
        protected override void CreateModule()
        {
            SceneManager.sceneLoaded += OnLoad;
            Controls = new PlayerInput();
            Controls.Enable();
            InputSystem.onAnyButtonPress.Call(control => InputDevice = control.device);

            Loaded = true;
        }
        
        private void OnLoad(Scene scene, LoadSceneMode mode)
        {
            // The field is cleared directly, skipping the setter, so no Focus call reaches a
            // window from the previous scene.
            current = null;
            loader.Clear();
            windowHistory.Clear();
            
            if (scene.buildIndex == 0)
            {
                Open(WindowInfo.StartCutscene);
            }
        }

        /// <summary>
        /// With closePrevious, a window that is already loaded and active is not loaded again;
        /// instead every window above it is closed. Otherwise the top window is popped and closed,
        /// then the requested one is loaded and pushed.
        /// </summary>
        public async Task InstantPush(WindowInfo windowInfo, bool closePrevious = true)
        {
            if (closePrevious)
            {
                var isInHistory = await HasInHistory(windowInfo.ToString());
                
                if (isInHistory)
                {
                    Close(windowInfo);
                    return;
                }
                
                if (windowHistory.Count > 0) windowHistory.Pop().Close();
            }

            await LoadWindow(windowInfo);
        }
        
        public async Task Open(WindowInfo windowInfo, bool closePrevious = true)
        {
            await InstantPush(windowInfo, closePrevious);
            CurrentWindow.Open();
        }

        private async Task<bool> HasInHistory(string windowInfo)
        {
            // A loaded window counts only while its GameObject is active; a loaded but hidden
            // window returns false.
            var hasInHistory = loader.Contains(windowInfo);
            if (hasInHistory)
            {
                var item = await loader.GetAsset(windowInfo);
                hasInHistory = item.gameObject.activeSelf;
            }

            return hasInHistory;
        }

        private async Task LoadWindow(WindowInfo windowInfo)
        {
            var path = windowInfo.ToString();
            
            // Initialize runs only the first time a window is loaded; CurrentWindow is set to null
            // first so the old window loses focus while the load is awaited.
            if (!loader.Contains(path))
            {
                CurrentWindow = null;
                var window = await loader.GetAsset(path);
                window.Initialize(this);
                CurrentWindow = window;
            }
            else
            {
                var window = await loader.GetAsset(path);
                CurrentWindow = window;
            }
            
            windowHistory.Push(CurrentWindow);
        }
        
        public async Task CloseAll()
        {
            // ClosePrevious closes the windows one by one, each from the previous window's close
            // callback, so this loop yields a frame at a time while that chain empties the
            // history.
            CurrentWindow = null;
            ClosePrevious();
            
            while (windowHistory.Count > 0)
            {
                await Task.Yield();
            }
        }

        public void Close()
        {
            // Only an opened top window is popped; CurrentWindow then moves to the new top, or to
            // null.
            if (windowHistory.Count > 0 && windowHistory.Peek().Opened)
            {
                windowHistory.Pop().Close();
            }

            CurrentWindow = windowHistory.Count > 0 ? windowHistory.Peek() : null;
        }

        public void ClosePrevious()
        {
            if (windowHistory.Count > 0 && windowHistory.Peek().Opened)
            {
                // Passes itself as the close callback, so the window below is closed when the
                // callback of this close runs.
                windowHistory.Pop().Close(ClosePrevious);
            }
        }

        public void Close(WindowInfo windowInfo = WindowInfo.All)
        {
            // Pops and closes windows until one with this WindowInfo is on top; with the default
            // All, the stack is emptied unless some window carries All.
            while (windowHistory.Count > 0 && windowHistory.Peek().WindowInfo != windowInfo)
            {
                windowHistory.Pop().Close();
            }

            CurrentWindow = windowHistory.Count > 0 ? windowHistory.Peek() : null;
        }
        
        public override void Dispose()
        {
            base.Dispose();
            loader.Clear();
            Controls.Disable();

            SceneManager.sceneLoaded -= OnLoad;
        }
    }
}
