/*
 * Button whose click does nothing.
 */
using TordeRel;
namespace TordeRel
{
	public class DummyButton : global::CSButton 
	{
		/// <summary>
		/// Overridden with an empty body so clicks have no effect.
		/// </summary>
		protected override void OnClicked ()
		{
		}
	}
}
