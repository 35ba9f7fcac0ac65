using System;
using System.Xml.Serialization;

namespace BelneLia.AlroNo
{
	/// <summary>
	/// The persisted DX configuration data.
	/// </summary>
	[Serializable]
	public class DXConfiguration
	{	
		/// <summary>
		/// The target of the configuration.
		/// </summary>
		public Opc.Da.Server Target = null;

		/// <summary>
		/// The DX connections aggregated by the target.
		/// </summary>
		public Opc.Dx.DXConnection[] DXConnections = null;
	}
}
