/*
 * Holds a mission's title, text and hints, reports HasNext changes through PropertyChanged, and
 * offers an iterator a caller steps until the mission is complete and, unless skipped, Next has
 * been pressed.
 */
using Microsoft.Xna.Framework;
using Reus.Model.MissionBoard;
using QuaviBex.Annotations;
using System.Collections;
using System.ComponentModel;



namespace Reus.Model.Missions
{
    public class Mission : INotifyPropertyChanged
    {
        private readonly string title;
        private readonly Hint[] hints;
        private readonly string text;
        private bool hasNext;
        private bool isComplete;



        #region Accessors



        public Hint[] Hints
        {
            get{ return hints; }
        }


        public bool HasNext
        {
            get { return hasNext; }
            set
            {
                // Returning on an unchanged value means listeners hear only real changes.
                if(hasNext == value)
                    return;
                hasNext = value;
                OnPropertyChanged("HasNext");
            }
        }


        public string Text
        {
            get { return text; }
        }


        public string Title
        {
            get { return title; }
        }


        public bool IsComplete
        {
            get;
            protected set;
        }


        public bool IsNextPressed
        {
            get;
            set;
        }


        #endregion



        /// <summary>
        /// Missions start complete and with Next not pressed, so waiting on a new mission blocks
        /// only on IsNextPressed.
        /// </summary>
        public Mission(string title, string text, bool hasNext, params Hint[] hints)
        {
            this.title = title;
            this.text = text;
            this.hasNext = hasNext;
            this.hints = hints;
            IsComplete = true;
            IsNextPressed = false;
        }


        /// <summary>
        /// Yields null once per step while waiting; with IsComplete true and skipNextButton true it
        /// ends at once.
        /// </summary>
        public IEnumerator WaitForTotalCompletion(bool skipNextButton = false)
        {
            while(!IsComplete || (!IsNextPressed && !skipNextButton))
                yield return null;
        }



        public event PropertyChangedEventHandler PropertyChanged;



        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so it cannot become null between the check and the
            // call.
            var handler = PropertyChanged;
            if(handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
