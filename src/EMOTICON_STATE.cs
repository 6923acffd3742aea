// 이모티콘 스프라이트 상태
public enum EMOTICON_STATE { IDLE }
