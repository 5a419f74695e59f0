/*
 * Holds one stop-request flag: AlljMeg sets it, megkellallni reads it, and Inic, also run by the
 * constructor, clears it.
 */
namespace ValmeRo
{
    class CymemexTaskControl
    {
        private bool megkellall;
        public CymemexTaskControl()
        {
            Inic();
        }

        public void Inic()
        {
            megkellall = false;
        }
        public void AlljMeg()
        {
            megkellall = true;
        }

        public bool megkellallni()
        {
            return megkellall;
        }
    }
}
