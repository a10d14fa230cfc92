/*
 * A device info platform whose name() reports "editor".
 */
namespace UnityEngine.Advertisements {
	internal class DeviceInfoEditor : DeviceInfoPlatform {
		public DeviceInfoEditor() {
		}

		public override string name() {
			return "editor";
		}
	}
}
