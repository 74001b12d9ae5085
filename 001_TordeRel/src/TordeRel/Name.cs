namespace TordeRel
{
	// A name shared by reference between a dialog and the bindings that show or edit it.
	public class Name : DependencyObject
	{
		private string _name;

		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name == value)
					return;
				_name = value;
				SetChanged();
			}
		}
	}
}
