namespace Obrazo
{
    /// <summary>
    /// 클라이언트 로컬 난수 (최대값 포함)
    /// </summary>
    public static class Random
    {
        static System.Random m_pRandom = new System.Random();

        public static int Range(int iMin, int iMax)
        {
            return iMax <= iMin ? iMin : m_pRandom.Next(iMin, iMax + 1);
        }

        public static float Range(float fMin, float fMax)
        {
            return fMin + (float)m_pRandom.NextDouble() * (fMax - fMin);
        }
    }
}
