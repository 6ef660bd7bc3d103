using System;

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	/// <summary>
	/// A convenience wrapper for IUserPreferencesPersistor.
	/// </summary>
	public class FormPreferencesWrapper
	{
		/// <summary>
		/// The main key of the preference values.
		/// </summary>
		private string _key;

		/// <summary>
		/// <see cref="IUserPreferencesPersistor"/> of the preferences persistor to be used for manipulating
		/// the preference values.
		/// </summary>
		private IUserPreferencesPersistor _persistor;

		/// <summary>
		/// Constructor of FormPreferencesWrapper
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="persistor">The persistor.</param>
		public FormPreferencesWrapper(string key, IUserPreferencesPersistor persistor)
		{
			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentNullException(nameof(key));
			}
			if (persistor == null)
			{
				throw new ArgumentNullException(nameof(persistor));
			}
			_key = key;
			_persistor = persistor;
		}

		/// <summary>
		/// Gets or sets the preference value.
		/// </summary>
		/// <value>The preference value.</value>
		public string this[string name]
		{
			get
			{
				return _persistor[_key, name];
			}
			set
			{
				_persistor[_key, name] = value;
			}
		}

		/// <summary>
		/// Saves the preference values to the persistor.
		/// </summary>
		public void Save()
		{
			_persistor.Save();
		}
	}
}
