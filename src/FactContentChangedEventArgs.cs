/*
 * Carries the fact, if any, that a content change brought in; FactCollection.OnContentChanged
 * passes null when no fact is named.
 */
using System;

namespace Telvozo.MyFamilyTree
{
    public sealed class FactContentChangedEventArgs : EventArgs
    {
        private Fact newFact;
        
        public Fact NewFact {
            get { return newFact; }
            private set { newFact = value; }
        }
        /// <summary>
        /// Initiates a new instance of FactContentChangedEventArgs.
        /// </summary>
        public FactContentChangedEventArgs(Fact newFact)
            : base()
        {
            // On null the field keeps its default, so NewFact reads null.
            if (newFact != null)
            {
                NewFact = newFact;
            }
        }

    }
}
