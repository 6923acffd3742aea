/*
 * Tracks per-game counters for hidden unlock conditions and reports which ones are met. One lazily
 * created instance holds a dictionary from condition key to HiddenCondition. Init, which GameStart
 * also runs, rebuilds that dictionary, so every counter starts again at zero. Gameplay code moves
 * counters through IncreaseValue, SetValue and DecreaseValue. GetCompleteList later compares each
 * counter with its threshold and skips conditions whose reward character the player already owns.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 숨겨진 캐릭터를 관리하는 클래스
/// </summary>
public class HiddenConditionManager {

	private static HiddenConditionManager m_pInst;
    /// <summary>
    /// How GetCompleteList compares the running counter m_iValue with the threshold m_iCondition:
    /// LESS needs the counter below the threshold, GREATER needs it above, and EQUAL needs it
    /// exactly equal.
    /// </summary>
    public enum Condition { LESS, EQUAL, GREATER }

    /// <summary>
    /// 숨겨진 조건
    /// </summary>
    public class HiddenCondition {
        /// <summary>
        /// Character id the condition applies to; -1 lets the condition match any character in
        /// GetCompleteList.
        /// </summary>
        public int m_iCharacter;
        /// <summary>
        /// Looked up through PlayerManager ownership, so a reward the player already owns drops the
        /// condition from the completed list.
        /// </summary>
        public int m_iRewardId;
        public int m_iCondition;
        public Condition m_eCondition;
        /// <summary>
        /// Running counter, set to zero whenever Init rebuilds the table.
        /// </summary>
        public int m_iValue;
        public bool m_bAlive;

        public HiddenCondition(int iCharacter, int iRewardId, int iCondition, Condition eCondition, int iValue, bool bAlive=true) {
            m_iCharacter = iCharacter;
            m_iRewardId = iRewardId;
            m_iCondition = iCondition;
            m_eCondition = eCondition;
            m_iValue = iValue;
            m_bAlive = bAlive;
        }
    }

    public const int DRAGONWARRIOR = 1;
    public const int NEVERMONSTERED = 2;
    public const int VIKINGRULES = 3;

    public const int TRAP4TIMES = 4;
    public const int IRONBOY = 5;


    private Dictionary<int, HiddenCondition> m_kConditions;
	private HiddenConditionManager() {
        Init();
	}
	
	/// <summary>
	/// Gets the inst.
	/// </summary>
	/// <returns>The inst.</returns>
	public static HiddenConditionManager GetInst() {
		if(m_pInst == null) {
			m_pInst = new HiddenConditionManager();
		}
		return m_pInst;
	}
	
    /// <summary>
    /// 초기화
    /// </summary>
    public void Init() {
        m_kConditions = new Dictionary<int, HiddenCondition>();
        // Each entry fixes the character, reward, threshold and comparison. For example, the
        // GREATER entry with threshold 49 completes only once its counter reaches 50, since 49 <
        // 50 holds and 49 < 49 does not.
        m_kConditions.Add(DRAGONWARRIOR, new HiddenCondition(137, 208, 3, Condition.EQUAL, 0));
        m_kConditions.Add(NEVERMONSTERED, new HiddenCondition(-1, 206, 0, Condition.EQUAL, 0));
        m_kConditions.Add(VIKINGRULES, new HiddenCondition(202, 207, 49, Condition.GREATER, 0));

        m_kConditions.Add(TRAP4TIMES, new HiddenCondition(-1, 205, 3, Condition.GREATER, 0));
        m_kConditions.Add(IRONBOY, new HiddenCondition(100, 208, 3, Condition.EQUAL, 0));
    }

    /// <summary>
    /// 게임 시작시 호출됨
    /// </summary>
    public void GameStart() {
        Init();
    }

    /// <summary>
    /// 조건 증가
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void IncreaseValue(int key, int value=1) {
        // An unknown key throws KeyNotFoundException here, as it does in SetValue and
        // DecreaseValue, and no bounds are applied, so a counter can go negative.
        m_kConditions[key].m_iValue = m_kConditions[key].m_iValue+value;
    }

    /// <summary>
    /// 조건 세팅
    /// </summary>
    /// <param name="Key"></param>
    /// <param name="value"></param>
    public void SetValue(int key, int value) {
        m_kConditions[key].m_iValue = value;
    }

    /// <summary>
    /// 조건 감소
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void DecreaseValue(int key, int value=1) {
        m_kConditions[key].m_iValue = m_kConditions[key].m_iValue - value;
    }

    /// <summary>
    /// 캐릭터 아이디와 생존 후 조건 만족인지 체크
    /// </summary>
    /// <param name="iCharacterId"></param>
    /// <param name="bAlive"></param>
    /// <returns></returns>
    public int[] GetCompleteList(int iCharacterId, bool bAlive) {
        List<int> kHiddenIdList = new List<int>();

        foreach(KeyValuePair<int, HiddenCondition> k in m_kConditions) {
            HiddenCondition c = k.Value;

            // A condition passes this filter when it names the given character or uses -1 for any
            // character.
            if(k.Value.m_iCharacter != -1 && k.Value.m_iCharacter != iCharacterId) {
                continue;
            }
            // When the character did not survive, no condition is reported at all.
            if(!bAlive) {
                continue;
            }
            if(PlayerManager.GetInst().GetCharacterOwn(k.Value.m_iRewardId) != null) {
                continue;
            }

            // && binds tighter than ||, so each line is one self-contained test for its comparison
            // mode.
            if(c.m_eCondition == Condition.LESS  &&  c.m_iCondition > c.m_iValue  ||  
                c.m_eCondition == Condition.GREATER  &&  c.m_iCondition < c.m_iValue  ||
                c.m_eCondition == Condition.EQUAL  &&  c.m_iCondition == c.m_iValue) {
                // The condition key is collected, not m_iRewardId.
                kHiddenIdList.Add(k.Key);
            }
        }

        return kHiddenIdList.ToArray();
    }
}
