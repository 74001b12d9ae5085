/*
 * Lists three joint kinds: Loose, Grounded and ContreteBase.
 */
namespace Assets.Scripts {
	public enum JointType {
		Loose,
		Grounded,
		ContreteBase
	}
}
