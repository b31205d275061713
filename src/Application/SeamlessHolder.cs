/*
 * An empty Manager singleton that adds no members beyond those of Manager<SeamlessHolder>.
 */
using Framework;

namespace Kingdom.Application
{
    public class SeamlessHolder : Manager<SeamlessHolder>
    {
    }
}
