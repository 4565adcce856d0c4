using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Keys = System.Windows.Forms.Keys;

namespace QuariVik.InternalViews.Data
{
    /// <summary>
    /// Element which saves all of the data for the Help-Viewer
    /// </summary>
    public class TitleHelp : INotifyPropertyChanged
    {
        private string key;
        private string gifURL;
        private string helpURL;
        private ObservableCollection<ShortCut> shortCuts;
        private DateTime lastEdited;


        /// <summary>
        /// Creator of the Element for TitleHelp
        /// </summary>
        public TitleHelp()
        {
            shortCuts = new ObservableCollection<ShortCut>();
        }

        /// <summary>
        /// Accessing the hashKey of the Text element for the Element Title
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
        /// Acccessing the path to the animated Gif
        /// </summary>
        public string GifURL
        {
            get
            {
                return gifURL;
            }

            set
            {
                if (value != gifURL)
                {
                    this.gifURL = value;
                    this.NotifyPropertyChanged("GifURL");
                }
            }
        }

        /// <summary>
        /// Acccessing the path to link to an external help document
        /// </summary>
        public string HelpURL
        {
            get
            {
                return helpURL;
            }

            set
            {
                if (value != helpURL)
                {
                    this.helpURL = value;
                    this.NotifyPropertyChanged("HelpURL");
                }
            }
        }
        
        /// <summary>
        /// Accessing the ShortCut as a list
        /// </summary>
        public ObservableCollection<ShortCut> ShortCuts
        {
            get
            {
                return shortCuts;
            }

            set
            {
                shortCuts = value;
            }
        }

        /// <summary>
        /// Accessing the last edited date
        /// </summary>
        public DateTime LastEdited
        {
            get
            {
                return lastEdited;
            }

            set
            {
                lastEdited = value;
            }
        }

        #region PropertyChanged
        /// <summary>
        /// Only GifURL, HelpURL and the shortcut add/delete methods raise this event; Key,
        /// ShortCuts and LastEdited change silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            // Update runs after the handlers, so a handler that reads LastEdited still sees
            // the previous time.
            this.Update();
        }
        #endregion

        /// <summary>
        /// Getting a ShortCut by a given Name
        /// </summary>
        /// <param name="name">The name of the ShortCut you want to be found</param>
        /// <returns></returns>
        public ShortCut GetShortCutByName(string name)
        {
            // Throws NullReferenceException if any stored shortcut has a null Name; the first
            // match wins when names repeat.
            foreach (ShortCut shortCut in this.ShortCuts)
            {
                if (shortCut.Name.Equals(name))
                {
                    return shortCut;
                }
            }
            return null;
        }

        /// <summary>
        /// Funtion for adding a new shortCut element to the shortCuts list
        /// </summary>
        /// <param name="newShortCut">The element to add to the list</param>
        /// <returns>true if the element newShortCut has been added to the list or is already in the list, false if there has been an error</returns>
        public bool AddShortCut(ShortCut newShortCut)
        {
            // Contains uses reference equality because ShortCut does not override Equals, so two
            // equal-looking shortcuts can both be added.
            if (!shortCuts.Contains(newShortCut))
            {
                shortCuts.Add(newShortCut);
                // The collection already raises CollectionChanged; this call is what moves
                // LastEdited forward.
                this.NotifyPropertyChanged("ShortCuts");
            }
            // Returns true both after adding and when the item was already present; in that second
            // case no notification is raised.
            return shortCuts.Contains(newShortCut);
        }

        /// <summary>
        /// Function for removing a element from the ShortCut-list
        /// </summary>
        /// <param name="shortCut">The element of the ShortCut you want to remove</param>
        /// <returns>true if the element were deleted, false if the list wasn't containing the element and could not be removed</returns>
        public bool DeleteShortCut(ShortCut shortCut)
        {
            // The check keeps a failed removal from raising a change notification or moving
            // LastEdited.
            if (this.ShortCuts.Contains(shortCut))
            {
                bool removed = shortCuts.Remove(shortCut);
                this.NotifyPropertyChanged("ShortCuts");
                return removed;
            }
            return false;
        }

        /// <summary>
        /// Updates the TitleHelp for safety reasons (so no wrong data will be saved)
        /// </summary>
        public void Update()
        {
            // Sets the field directly, so no PropertyChanged is raised for LastEdited.
            this.lastEdited = DateTime.Now;
        }
    }
}
