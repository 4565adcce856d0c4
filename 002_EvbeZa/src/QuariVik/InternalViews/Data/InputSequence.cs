using System;

namespace QuariVik.InternalViews.Data
{
    /// <summary>
    /// Modifier keys held with a shortcut
    /// </summary>
    public enum ModifierType
    {
        NONE,
        CTRL,
        ALT,
        SHIFT,
        CTRLALT,
        CTRLSHIFT,
        ALTSHIFT,
        CTRLALTSHIFT
    }

    /// <summary>
    /// Whether the shortcut is pressed once or held
    /// </summary>
    public enum ShortCutType
    {
        PRESS,
        HOLD
    }

    /// <summary>
    /// Element for input sequence
    /// </summary>
    public class InputSequence
    {
        private string key;
        private string button;
        private ModifierType modifier;
        private ShortCutType type;

        /// <summary>
        /// Creates a new InputSequence-Element
        /// </summary>
        public InputSequence()
        {
            // Both parts start empty instead of null because ToString calls Equals on them;
            // setting either to null later makes ToString throw.
            this.Key = "";
            this.Button = "";
        }

        /// <summary>
        /// Accessing to the key-part of the inputSequence
        /// </summary>
        public string Key
        {
            get
            {
                return key;
            }

            set
            {
                key = value;
            }
        }

        /// <summary>
        /// Accessing to the button-part of the inputSequence
        /// </summary>
        public string Button
        {
            get
            {
                return button;
            }

            set
            {
                button = value;
            }
        }

        /// <summary>
        /// Accessing to the ModifierType of the InputSequence
        /// </summary>
        public ModifierType Modifier
        {
            get
            {
                return modifier;
            }

            set
            {
                modifier = value;
            }
        }

        /// <summary>
        /// Accessing to the type of the InputSequence
        /// </summary>
        public ShortCutType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Converting to a string-representation of the InputSequence
        /// </summary>
        /// <returns>The string-representaion of the InputSequence</returns>
        public override string ToString()
        {
            // A sequence with neither key nor button prints as empty, even when a modifier is set.
            if (this.Key.Equals(string.Empty) && this.Button.Equals(string.Empty))
            {
                return "";
            }

            String result = "";

            // NONE and any value not listed in the switch add no prefix.
            if (this.Modifier != ModifierType.NONE)
            {
                switch (this.Modifier)
                {
                    case ModifierType.CTRL:
                        result += "CTRL+";
                        break;
                    case ModifierType.ALT:
                        result += "ALT+";
                        break;
                    case ModifierType.SHIFT:
                        result += "SHIFT+";
                        break;
                    case ModifierType.CTRLALT:
                        result += "CTRL+ALT+";
                        break;
                    case ModifierType.CTRLSHIFT:
                        result += "CTRL+SHIFT+";
                        break;
                    case ModifierType.ALTSHIFT:
                        result += "ALT+SHIFT+";
                        break;
                    case ModifierType.CTRLALTSHIFT:
                        // Modifiers always appear in the order CTRL, ALT, SHIFT, for example
                        // CTRLSHIFT with key "S" gives "CTRL+SHIFT+S".
                        result += "CTRL+ALT+SHIFT+";
                        break;
                }
            }

            if (this.Key.Equals(string.Empty))
            {
                result += this.Button;
            } else if (this.Button.Equals(string.Empty))
            {
                result += this.Key;
            } else
            {
                // With both parts set the key comes first, for example modifier ALT, key "A",
                // button "Left" gives "ALT+A+Left".
                result += this.Key + "+" + this.Button;
            }


            return result;
        }
    }
}
