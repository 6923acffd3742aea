namespace Chemi
{
    /// <summary>
    /// 매치 시드로 초기화되는 공용 난수 : 모든 클라이언트가 같은 술래, 같은 아이템을 뽑는다. 최대값 포함.
    /// </summary>
    public static class Random
    {
        static System.Random m_pRandom = new System.Random();

        public static void InitRandom(int iSeed)
        {
            m_pRandom = new System.Random(iSeed);
        }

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
