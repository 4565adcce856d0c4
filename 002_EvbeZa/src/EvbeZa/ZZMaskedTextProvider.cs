using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace QuariVik.ZZMaskedTextProvider
{
    /// <summary>
    /// Holds the input of a <see cref="EvbeZa.MaskedTextBox"/>: the framework's <see cref="MaskedTextProvider"/>
    /// checks and keeps the characters typed into <see cref="Mask"/>, and every place still empty is shown with
    /// the character at the same place of <see cref="DisplayMask"/>, e.g. mask "00.00.0000" with display mask
    /// "DD.MM.YYYY" shows "05.MM.YYYY" once "05" is typed.
    /// </summary>
    public class ZZMaskedTextProvider
    {
        private readonly MaskedTextProvider _provider;
        private readonly string _mask;
        private readonly string _displayMask;
        private readonly List<int[]> _editablePartsList = new List<int[]>();

        public ZZMaskedTextProvider(string mask, string displayMask)
        {
            _mask = mask ?? "";
            _displayMask = displayMask ?? "";
            // The invariant culture keeps '.', ',', ':' and '/' of the mask as those characters, so the text lines
            // up with the display mask. Without a mask yet (DisplayMask set first) the display mask is shown as
            // literals only, and no input is taken until the mask is set.
            string providerMask = _mask.Length > 0 ? _mask : "\\" + string.Join("\\", _displayMask.ToCharArray());
            _provider = new MaskedTextProvider(providerMask, CultureInfo.InvariantCulture);
            for (int i = 0; i < _provider.Length; i++)
            {
                if (!_provider.IsEditPosition(i))
                {
                    continue;
                }
                if (i > 0 && _provider.IsEditPosition(i - 1))
                {
                    _editablePartsList[_editablePartsList.Count - 1][1] = i;
                }
                else
                {
                    _editablePartsList.Add(new int[] { i, i });
                }
            }
        }

        public string Mask
        {
            get { return _mask; }
        }

        public string DisplayMask
        {
            get { return _displayMask; }
        }

        /// <summary>
        /// the number of places, literals included
        /// </summary>
        public int Length
        {
            get { return _provider.Length; }
        }

        public int AssignedEditPositionCount
        {
            get { return _provider.AssignedEditPositionCount; }
        }

        /// <summary>
        /// true when every edit position holds a character
        /// </summary>
        public bool MaskFull
        {
            get { return _provider.MaskFull; }
        }

        /// <summary>
        /// each run of neighbouring edit positions (e.g. day, month and year of a date) as {first, last} index
        /// </summary>
        public List<int[]> EditablePartsList
        {
            get { return _editablePartsList; }
        }

        /// <summary>
        /// false for literals and for positions outside the mask
        /// </summary>
        public bool IsEditPosition(int pos)
        {
            return _provider.IsEditPosition(pos);
        }

        public bool IsAssignedPosition(int pos)
        {
            return _provider.IsEditPosition(pos) && _provider.FindAssignedEditPositionInRange(pos, pos, true) == pos;
        }

        /// <summary>
        /// the text as shown: the assigned characters and the literals, the display mask's character at each empty
        /// place (the prompt character where the display mask is shorter)
        /// </summary>
        public string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder(_provider.Length);
            for (int i = 0; i < _provider.Length; i++)
            {
                sb.Append(IsEditPosition(i) && !IsAssignedPosition(i) ? placeHolder(i) : _provider[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// writes c at pos, or at the next edit position when pos is a literal
        /// </summary>
        public bool SetChar(char c, int pos)
        {
            return _provider.Replace(c, pos);
        }

        /// <summary>
        /// overwrites the places from pos on with the characters of s, skipping literals; nothing is written if
        /// s does not fit
        /// </summary>
        public bool SetString(string s, int pos)
        {
            return _provider.Replace(s, pos);
        }

        /// <summary>
        /// empties the place pos; the characters behind it keep their places
        /// </summary>
        public bool ResetChar(int pos)
        {
            // A space resets the place it is written to (ResetOnSpace is on by default).
            return IsEditPosition(pos) && _provider.Replace(' ', pos);
        }

        /// <summary>
        /// empties the places from start up to end (exclusive); no character moves
        /// </summary>
        public void ResetString(int start, int end)
        {
            for (int i = start; i < end && i < _provider.Length; i++)
            {
                if (IsAssignedPosition(i))
                {
                    ResetChar(i);
                }
            }
        }

        public bool VerifyChar(char c, int pos, out MaskedTextResultHint hint)
        {
            return _provider.VerifyChar(c, pos, out hint);
        }

        /// <summary>
        /// checks input as typed in from the start of the mask; on success pos is the index to write it at
        /// with <see cref="SetString"/>, otherwise the index where it failed
        /// </summary>
        public bool VerifyString(string input, out int pos, out MaskedTextResultHint hint)
        {
            bool ok = _provider.VerifyString(input, out pos, out hint);
            if (ok)
            {
                pos = 0;
            }
            return ok;
        }

        /// <summary>
        /// checks a text as <see cref="ToDisplayString"/> shows it: as long as the mask, each literal in its
        /// place, each edit position holding a valid character or its placeholder
        /// </summary>
        public bool VerifyString(string text)
        {
            return text != null && text.Length == _provider.Length && fitsAt(text, 0);
        }

        public void Clear()
        {
            _provider.Clear();
        }

        /// <summary>
        /// adds a text as <see cref="ToDisplayString"/> shows it, from the place after the last assigned one:
        /// a valid character is assigned, a placeholder leaves its place empty; nothing is added if the text
        /// does not fit
        /// </summary>
        public bool Add(string text)
        {
            int start = _provider.LastAssignedPosition + 1;
            if (text == null || start + text.Length > _provider.Length || !fitsAt(text, start))
            {
                return false;
            }
            MaskedTextResultHint hint;
            for (int i = 0; i < text.Length; i++)
            {
                if (IsEditPosition(start + i) && _provider.VerifyChar(text[i], start + i, out hint))
                {
                    _provider.Replace(text[i], start + i);
                }
            }
            return true;
        }

        private char placeHolder(int pos)
        {
            return pos < _displayMask.Length ? _displayMask[pos] : _provider.PromptChar;
        }

        private bool fitsAt(string text, int start)
        {
            MaskedTextResultHint hint;
            for (int i = 0; i < text.Length; i++)
            {
                int pos = start + i;
                if (!_provider.VerifyChar(text[i], pos, out hint) && !(IsEditPosition(pos) && text[i] == placeHolder(pos)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
