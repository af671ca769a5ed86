
/*
 * Shows a one-argument DynamicEntity.Setup call, passing a default PointI to the "DynEffect" type.
 */
namespace Melvezo
{
    public class DynamicEntitySample
    {
        public DynamicEntitySample()
        {
        }

        public void Test()
        {
            DynamicEntity.Setup<PointI>("DynEffect", default(PointI));
        }
    }
}
