/*
 * Shows its object only when a parent VehicleStartPosition exists and has flip set; with no parent
 * it stays hidden.
 */
using TordeRel;
using System.Collections;

public class VehicleStartPositionFlippedVisibility : Visibility
{
  private VehicleStartPosition vehicleStart;

  protected override IEnumerable AwakeEx()
  {
    yield return base.AwakeEx();

    this.vehicleStart = this.GetComponentInParent<VehicleStartPosition>();
  }

  protected override void OnServiceChanged()
  {
    this.SetVisible(this.vehicleStart != null && this.vehicleStart.flip);
  }
}
