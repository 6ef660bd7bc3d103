/*
 * Maps three required boolean attributes of a configuration element. Each property reads and
 * writes through the base element's indexer, keyed by its own name.
 */
using System.Configuration;

namespace EPlatby.Configuration
{
	internal class CommonDefaults : ConfigurationElement
	{
		/// <summary>
		/// IsRequired makes loading fail with a configuration error when the attribute is absent.
		/// </summary>
		[ConfigurationProperty(nameof(EnableVisualStyles), IsRequired = true)]
		public bool EnableVisualStyles
		{
			get => (bool)this[nameof(EnableVisualStyles)];
			set => this[nameof(EnableVisualStyles)] = value;
		}

		[ConfigurationProperty(nameof(UseCompatibleTextRendering), IsRequired = true)]
		public bool UseCompatibleTextRendering
		{
			get => (bool)this[nameof(UseCompatibleTextRendering)];
			set => this[nameof(UseCompatibleTextRendering)] = value;
		}

		[ConfigurationProperty(nameof(AllowInterruptConnection), IsRequired = true)]
		public bool AllowInterruptConnection
		{
			get => (bool)this[nameof(AllowInterruptConnection)];
			set => this[nameof(AllowInterruptConnection)] = value;
		}
	}
}
