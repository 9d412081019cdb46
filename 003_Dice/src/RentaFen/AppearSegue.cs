/*
 * Segues between two views by giving each side an AppearAnimation, then running the base segue
 * setup.
 */
namespace RentaFen
{
    public class AppearSegue : Segue
    {
        public override void Begin()
        {
            RegisterFromAnimationType(typeof(AppearAnimation));
            RegisterToAnimationType(typeof(AppearAnimation));

            base.Begin();
        }
    }
}
