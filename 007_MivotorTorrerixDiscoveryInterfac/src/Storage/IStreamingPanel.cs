namespace Mivotor.Torrerix.Discovery.Interfaces.Storage {
	
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Linq;

	/// <summary>
	/// Represents a service for panel content streaming
	/// </summary>
	/// <remarks>
	/// This interface does not define a WCF contract. That's because operations on this object can run into
	/// transfer issues. Instead, this was designed as a simple interface that can be used as an inner contract, i.e.,
	/// WCF calls can be made against methods that would wrap calls made by the host against an object that implements
	/// this interface.
	/// </remarks>
	public interface IStreamingPanel {

		/// <summary>
		/// Streams the content of a control panel into *unwritten* XML <see cref="XElement"/>
		/// </summary>
		/// <remarks>
		/// This operation is performed to stream a control panel into "unwritten" XML, i.e.,
		/// XML that does not have a preamble, but that does have proper encoding information.
		/// Note that the client can call this interface with a *null* modifier, in which case streaming
		/// should not attempt to modify the content before the value is returned.
		/// If the *modifier* argument is not null, then it can be used to *change* the contents of the control
		/// panel being streamed. Streamers should call this argument once per item that comprises the control
		/// panel being streamed.
		/// If the *Icon* for the *Panel* cannot be extracted, remember to fill in the icon using the name as the
		/// the resource name in the *GlobalIconTable*, in which case the icon serialization code will snag it
		/// later. 
		/// </remarks>
		/// <param name="name">The name of the control panel to stream</param>
		/// <param name="modifier">An *Original Content Modifier* used to alter the resulting contents. Can be null.</param>
		/// <returns>An enumeration of XElements containing the contents of the control panel,
		/// serialized in a *form agnostic* fashion so it can be "personalized" by the current
		/// host before completing the streaming of a panel.</returns>
		IEnumerable<XElement> StreamControlPanelXml(string name, Action<XElement> modifier);

		/// <summary>
		/// Opens a stream to another data element hosted in the same control panel
		/// </summary>
		/// <param name="name">The name of the control panel</param>
		/// <param name="stream">The stream (will be *null* if the operation fails).</param>
		/// <returns>*true* if the operation succeeds, *false* otherwise</returns>
		bool TryOpenDataStream(string name, out Stream stream);
	}
}
