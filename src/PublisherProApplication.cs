namespace SyveTia.Publisher
{
	public class PublisherProApplication
	{
		/// <summary>
		/// The product's preferences folder below the local application data folder.
		/// </summary>
		public static readonly string RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH = @"SyveTia\ePublisher";

		/// <summary>
		/// The version folder names, newest first. The first is the version this helper installs.
		/// </summary>
		public static readonly string[] PREVIOUS_VERSION_DIRECTORY_NAMES = new[] {
				"2023.1",
				"2022.1",
				"2021.1",
				"2020.1",
				"2019.2",
				"2019.1",
				"2018.2",
				"2018.1",
			};
	}
}
