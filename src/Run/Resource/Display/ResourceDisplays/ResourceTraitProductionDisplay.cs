/*
 * Shows the part of a resource's production that comes from traits, using the production display's
 * rendering.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceTraitProductionDisplay : ResourceProductionDisplay
    {
        protected override int GetProductionValue
        {
            get
            {
                // With no linked resource, 0 is shown.
                if (LinkedResource == null)
                {
                    return 0;
                }
                return LinkedResource.ResourceProduction.GetTraitProduction();
            }
        }
    }
}
