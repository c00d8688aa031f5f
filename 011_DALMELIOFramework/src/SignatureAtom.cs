/*
 * Declares SignatureAtom, a class with only an empty constructor.
 */
namespace DALMELIO.Framework
{
    public class SignatureAtom
    {
        public SignatureAtom()
        {


        }
    }
}
