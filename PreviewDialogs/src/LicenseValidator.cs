using System;

namespace PreviewDialogs
{
	/// <summary>
	///LicenseValidator of the application domain.
	/// </summary>
	internal class LicenseValidator : IDisposable
	{
		//The validator of this application domain
		private static LicenseValidator s_instance = null;

		public LicenseValidator()
		{
			// The last validator constructed becomes the instance.
			s_instance = this;
		}

		//Property the validator of this application domain, null for none
		public static LicenseValidator Instance
		{
			get { return s_instance; }
		}

		public void Dispose()
		{
			// Clears the instance only if it is still this one, so a later validator stays
			// registered.
			if (s_instance == this)
				s_instance = null;
		}
	}
}
