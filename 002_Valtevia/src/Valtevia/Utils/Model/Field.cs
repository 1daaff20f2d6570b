namespace Valtevia.Utils.Model
{
	/// <summary>
	/// One field of a form: its name, its value, and whether the user may edit it.
	/// </summary>
	public class Field
	{
		public string Name { get; set; }

		public string Value { get; set; }

		public bool IsEditable { get; set; }
	}
}
