namespace TalvaTro
{
	/// <summary>
	/// Declared without an access modifier, so it is internal to this assembly. Exchange error
	/// codes are int and message error codes are uint.
	/// </summary>
	interface IExchangeInterface
	{
	/// <summary>
    /// Initializes the message input device on all wired and wireless interfaces.
    /// </summary>
    /// <returns>If successful, returns true.</returns>
    /// <include file='..\..\docs\NET_API.xml' path='//Function[@name="start_discovery_listener"]/Examples/RefrexExample[@name="CFacade_start_discovery_listener"]/*'/>
		bool StartDiscoveryListener();

		/// <summary>
		/// Shuts down the message input devices on all communication interfaces
		/// </summary>
		/// <include file='..\..\docs\NET_API.xml' path='//Function[@name="stop_discovery_listener"]/Examples/RefrexExample[@name="CFacade_stop_discovery_listener"]/*'/>
		void StopDiscoveryListener();

		/// <summary>
		/// Pairs with StopEventListener the way StartDiscoveryListener pairs with
		/// StopDiscoveryListener.
		/// </summary>
		bool StartEventListener();

		void StopEventListener();

		/// <summary>
		/// Returns an error message corresponding to the error code.
		/// </summary>
		/// <param name="errCode">Error code.</param>
		/// <returns>Error message.</returns>
		string GetExcchangeErrorMessage(int errCode);

		/// <summary>
		/// Returns an error message corresponding to the error code.
		/// </summary>
		/// <param name="errCode">Error code.</param>
		/// <returns>Error message.</returns>
		string GetRayMessageErrorMessage(uint errCode);
	}
}
