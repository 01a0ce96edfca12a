/*
 * Start has only empty instance and static constructors, so creating one runs no code.
 */
using Grasshopper.Kernel;

namespace prisaTor.ZalveTor
{
    public class Start
  {
    public Start()
    {
    }

    static Start()
    {
    }
  }
}
