/*
 * A production display whose value is the linked resource's need production, or 0 when none is
 * linked, in which case the base rules hide it.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	public class ResourceNeedProductionDisplay : ResourceProductionDisplay {
		#region Properties

		protected override int GetProductionValue =>
			this.LinkedResource == null ? 0 : this.LinkedResource.ResourceProduction.GetNeedProduction();

		#endregion
	}
}
