namespace Circle.Data
{
	//チュートリアル進捗フラグ(set_no=1のflag番号)/
	// Numbered from 1 in the order the game reaches them; the town phase checks run from
	// N_TownUnlock to N_Scenario1105.
	public enum Progress
	{
		N_Gacha = 1,                    //初回ガチャ/
		N_TownUnlock,                   //街の解放/
		N_TownTutorial,                 //街のチュートリアル/
		N_Scenario115,                  //シナリオ1-15/
		N_EvolutionTutorial,            //進化チュートリアル/
		N_Scenario125,                  //シナリオ1-25/
		N_Scenario155,                  //シナリオ1-55/
		N_Scenario1105,                 //シナリオ1-105/
	}
}
