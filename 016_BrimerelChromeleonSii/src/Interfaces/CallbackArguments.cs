using System;

namespace Brimerel.Chromeleon.Sii.Interfaces
{
	/// <summary>
	/// CallbackArguments are handed over to the Instrument Agent when 
	/// constructing a CallbackController.
	/// </summary>
	class CallbackArguments
	{
	    /// <summary>
	    /// Identifies the injection the callback belongs to.
	    /// </summary>
	    public Uri InjectionUri { get; private set; }

	    public string ReplicateId { get; private set; }

	    public CallbackArguments(Uri injectionUri, string replicateId)
	    {
	        InjectionUri = injectionUri;
	        ReplicateId = replicateId;
	    }

	    public override string ToString()
	    {
	        // Doubled braces print literal braces around the text.
	        return String.Format("{{Injection Uri = {0}, Id = {1}}}", InjectionUri, ReplicateId);
	    }
	}
}
