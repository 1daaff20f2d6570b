using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Valtevia.Utils.Model;

namespace Valtevia.Utils
{
	/// <summary>
	/// The outcome of packing: FilePath holds the packed file's content in base64, Errors what
	/// went wrong.
	/// </summary>
	public class PackResult
	{
		public List<string> Errors { get; } = new List<string>();

		public string FilePath { get; set; }
	}

	public static class XMLPacker
	{
		/// <summary>
		/// Packs the fields as an XML file.
		/// </summary>
		public static PackResult SerializeSettings(List<Field> fields)
		{
			PackResult result = new PackResult();
			try
			{
				StringWriter xml = new StringWriter();
				new XmlSerializer(typeof(List<Field>)).Serialize(xml, fields);
				result.FilePath = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml.ToString()));
			}
			catch (Exception ex)
			{
				result.Errors.Add(ex.Message);
			}
			return result;
		}
	}
}
