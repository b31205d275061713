/*
 * Service tiers in ascending order, from Homeless at 0 up to Noble at 3.
 */
namespace Kingdom.Run.Service
{
    public enum ServiceOrderEnum
    {
        Homeless = 0,
        Peasant = 1,
        Artisan = 2,
        Noble = 3
    }
}
