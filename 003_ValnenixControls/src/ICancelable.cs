namespace Valnenix.Controls
{
	/// <summary>
	/// Interface definition for an object which supports cancelation.  
	/// </summary>
	public interface ICancelable
	{
		/// <summary>
		/// Gets a value indicating if the object is cancelable.
		/// </summary>
		bool Cancelable {get;}

        /// <summary>
        /// Cancels the object.
        /// </summary>
        void Cancel();

		/// <summary>
		/// Gets a value indicating if the object is canceled.
		/// </summary>
		bool Canceled {get;}

        /// <summary>
        /// Puts a hold on canceling operations on the object.
        /// </summary>
        void Hold();

        /// <summary>
        /// Releases the object from a cancel hold. 
        /// </summary>
        void Release();

        /// <summary>
        /// Blocks execution if a cancel hold has been placed
        /// on the object.
        /// </summary>
        void CheckHold();        
	}
}
