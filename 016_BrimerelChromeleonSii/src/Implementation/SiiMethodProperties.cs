/*
 * Holds a method's run time window and its 2D and 3D channel lists. The constructor creates both
 * lists empty for other code to fill, and the start and stop times can be set only internally.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
	class SiiMethodProperties : ISiiMethodProperties
	{
	    #region Properties

	    public List<ISiiMethodChannel2DProperties> Channels2D { get; private set; }

        public List<ISiiMethodChannel3DProperties> Channels3D { get; private set; }
        
		public TimeSpan StartTime { get; internal set; }
		
		public TimeSpan StopTime { get; internal set; }

	    #endregion

        #region Constructor

	    internal SiiMethodProperties()
		{
            Channels2D = new List<ISiiMethodChannel2DProperties>();
            Channels3D = new List<ISiiMethodChannel3DProperties>();
		}

	    #endregion

	    /// <summary>
		/// Typically used for debugging, written out method information
		/// </summary>
		/// <returns>Run time and channel descriptions</returns>
		public override string ToString()
		{
			// Times show only minutes and seconds, so a stop time of 1:05:30 prints as 05:30. Each
			// channel then follows on its own line, using its own ToString.
			var str = string.Format("RunTime = {0:mm\\:ss} .. {1:mm\\:ss}", StartTime, StopTime);
			foreach (var chan2D in Channels2D)
			{
				str += Environment.NewLine + chan2D;
			}
			foreach (var chan3D in Channels3D)
			{
				str += Environment.NewLine + chan3D;
			}
			return str;
		}
        
	}
}
