using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Valtevia.Utils.Model;

namespace Valtevia.Utils
{
	/// <summary>
	/// The user's settings, kept in an XML file in the user's application data folder. Until they
	/// are first saved, the registration form holds its default fields.
	/// </summary>
	public class AppSettings
	{
		private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valtevia", "AppSettings.xml");

		private static AppSettings defaultSettings;

		public static AppSettings Default => defaultSettings ?? (defaultSettings = Load());

		public RegistrationFormSettings RegistrationFormSettings { get; set; } = new RegistrationFormSettings();

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			using (FileStream stream = File.Create(FilePath))
				new XmlSerializer(typeof(AppSettings)).Serialize(stream, this);
		}

		private static AppSettings Load()
		{
			if (!File.Exists(FilePath))
				return new AppSettings { RegistrationFormSettings = RegistrationFormSettings.CreateDefault() };
			using (FileStream stream = File.OpenRead(FilePath))
				return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
		}
	}

	public class RegistrationFormSettings
	{
		private static readonly string[] SystemFields = { "Machine Name", "User Name", "Domain Name", "Language", "Request Date", "Request Type", "Request Duration", "Expire Date", "Registration Status", "Hardware ID" };

		private static readonly string[] UserFields = { "Notes", "Request Comments" };

		/// <summary>
		/// The fields of the registration form; the user edits only the user fields.
		/// </summary>
		public ObservableCollection<Field> RequestData { get; set; } = new ObservableCollection<Field>();

		public static RegistrationFormSettings CreateDefault()
		{
			return new RegistrationFormSettings
			{
				RequestData = new ObservableCollection<Field>(SystemFields.Select(name => new Field { Name = name, IsEditable = false })
					.Concat(UserFields.Select(name => new Field { Name = name, IsEditable = true })))
			};
		}
	}
}
