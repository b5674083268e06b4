using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Valnenix.Controls;

namespace Valnenix.Controls
{
	/// <summary>
	/// Interface definition for a singular async operation.
	/// </summary>
    public interface IAsyncOperation : ICancelable
    {
        ///<summary>
        /// Event invoked when the operation is complete.
        ///</summary>
        event NoArgsEventHandler Completed;

        ///<summary>
        /// Event invoked when a new progress item is available.
        ///</summary>
        event EventHandler<ProgressAddedEventArgs> ProgressAdded;
        
        ///<summary>
        /// Event invoked when progress is updated.
        ///</summary>
        event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        ///<summary>
        /// ProgressInfo list.
        ///</summary>
        ReadOnlyCollection<ProgressInfo> ProgressInfo { get; }

        ///<summary>
        /// User state associated with this AsyncOp.
        ///</summary>
        object UserState { get; }

        ///<summary>
        /// Title of the asyncop.  Generally used for display purposes.
        ///</summary>
        string Title  {get; set;}


        ///<summary>
        /// Mapping of column names to labels used when reporting progress information.
        ///</summary>
        Dictionary<string, string> ProgressLabelMappings {set;}


        ///<summary>
        /// Sets the progress and starts the async operation
        ///</summary>
        void Set();
    }
}
