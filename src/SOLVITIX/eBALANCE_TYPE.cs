namespace SOLVITIX
{
    /// <summary>
    /// 밸런스 타입
    /// </summary>
    public enum eBALANCE_TYPE : byte
    {
        /// <summary>
        /// Values are implicit and run in declaration order, so inserting or reordering members
        /// shifts every later value and breaks any data keyed by number.
        /// </summary>
        LINE_WIDTH = 0,
        MARBLE_SIZE,
        MARBLE_COLLIDER_SIZE,

        MARBLE_MOVE_SPD,            // 이동속도

        MARBLE_START_MOVE_SPD,      // 게임시작시 마블이 이동할 속도
        MARBLE_START_MAKE_COUNT,    // 게임시작시 일렬로 만들 마블 개수
        MARBLE_SHOT_SPD,            // 마블 발사 속도(스와이프 속도 체크)

        // 연쇄 3개 이상으로 굴러가는 마블 속도 또는 롤백 속도
        MARBLE_MOVE_BACK_SPD_0,
        MARBLE_MOVE_BACK_SPD_1,
        MARBLE_MOVE_BACK_SPD_2,
        MARBLE_MOVE_BACK_SPD_3,

        // 콤보가 발생할때의 이동 속도
        MARBLE_MOVE_BACK_SPD_COMBO_0,
        MARBLE_MOVE_BACK_SPD_COMBO_1,
        MARBLE_MOVE_BACK_SPD_COMBO_2,
        MARBLE_MOVE_BACK_SPD_COMBO_3,

        // 롤백해주는 시간 설정
        CONTINUE_REWIND_SEC,
        // 연쇄 상관 없이 되돌아가는 속도 
        CONTINUE_REWIND_SPD,
        
        /// <summary>
        /// The byte underlying type caps this list at 256 members.
        /// </summary>
        MARBLE_SCORE,               // 기본 점수
        COMBO_BONUS,
        SERIAL_BONUS,
        SETTLING_BONUS,

        MARBLE_START_MOVE_ON,       // 시작 시 구 이동 On/Off

        RANDOM_MARBLE_TIME,         // 지정된 시간에 마블 변경

        METEOR_NUM,                 // 운석 필요 개수
        METEOR_TERM,                // 운석 필요 연쇄 수

        SKILL_GAUGE_NUM,            // 스킬 게이지 필요 개수

        START_SAME_MARBLE,          // 게임 시작시 같은 색상이 이어졌으면 So, pop발동할건지
        LAUNCHER_SAME_MARBLE,       // 발사대에서 같은색상 3개 계산할건지

        TIME_MAGIC_MARBLE_SCORE,    // 마법 hit, match 발생시 추가점
        TIME_BONUS_1M,              // 1단계 타임 보너스 수치
        TIME_BONUS_2M,              // 2단계 타임 보너스 수치
        TIME_BONUS_3M,              // 3단계 타임 보너스 수치
        TIME_BONUS_4M,              // 4단계 타임 보너스 수치
    	
    	START_GOLD,                 // 시작 시 드롭되는 골드 수

        DANGER_SLOW_SPD,            // 일정 위치까지 내려왔을 때, 줄어드는 속도       
        DANGER_SLOW_PER,            // 일정 위치까지 내려왔을 때, 줄어드는(% 계산하는거 땜에 숫자만) 게이지  양   
        DANGER_MARBLE_NUM,          // 일정 위치까지 내려왔을 때, 줄어드는 속도(팝이든 파괴든 몇개 이하)   
        DANGER_MARBLE_PER           // 일정 위치까지 내려왔을 때, 줄어드는(% 계산하는거 땜에 숫자만) 팝하는 양
    }
}
