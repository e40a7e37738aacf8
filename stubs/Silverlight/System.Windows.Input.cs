// Stand-in for Silverlight's System.Windows.Input types: the keys the project names and their key events.
using System.Collections.Generic;

namespace System.Windows.Input
{
    public enum Key
    {
        /// <summary>
        /// Only the keys the project names are listed; the real enum also has members such as Home
        /// and End before Left, so the numeric values differ.
        /// </summary>
        None, Back, Tab, Enter, Shift, Ctrl, Alt, CapsLock, Escape, Space, Left, Up, Right, Down, Insert, Delete,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F8,
        NumPad0, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Add, Subtract
    }

    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        Apple = 8
    }

    public static class Keyboard
    {
        /// <summary>
        /// The modifiers held during the key being pressed.
        /// </summary>
        public static ModifierKeys Modifiers { get; internal set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        static readonly Dictionary<Key, int> Codes = new Dictionary<Key, int>
        {
            { Key.Back, 8 }, { Key.Tab, 9 }, { Key.Enter, 13 }, { Key.Shift, 16 }, { Key.Ctrl, 17 }, { Key.Alt, 18 },
            { Key.CapsLock, 20 }, { Key.Escape, 27 }, { Key.Space, 32 }, { Key.Left, 37 }, { Key.Up, 38 },
            { Key.Right, 39 }, { Key.Down, 40 }, { Key.Insert, 45 }, { Key.Delete, 46 }, { Key.Add, 107 },
            { Key.Subtract, 109 }, { Key.F8, 119 }
        };

        internal KeyEventArgs(Key key, object originalSource)
        {
            Key = key;
            OriginalSource = originalSource;
        }

        public Key Key { get; private set; }

        /// <summary>
        /// Nothing here reads Handled, unlike a real routed event, which stops bubbling once it is
        /// handled.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// The Windows key code: letters 65-90, digits 48-57, NumPad0-9 96-105.
        /// </summary>
        public int PlatformKeyCode
        {
            get
            {
                if (Key >= Key.A && Key <= Key.Z) return 65 + (Key - Key.A);
                if (Key >= Key.D0 && Key <= Key.D9) return 48 + (Key - Key.D0);
                if (Key >= Key.NumPad0 && Key <= Key.NumPad9) return 96 + (Key - Key.NumPad0);
                return Codes.ContainsKey(Key) ? Codes[Key] : 0;
            }
        }
    }
}
