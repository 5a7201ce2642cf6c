function Sample_OnLoad()
	Cosmos_RegisterConfiguration("COS_SAMPLE_SEPARATOR", "SEPARATOR", COS_SEP_MAIN, COS_SEP_MAIN_INFO);
	Cosmos_RegisterConfiguration("COS_SAMPLE_ENABLE", "CHECKBOX", SAMPLE_ENABLE, SAMPLE_ENABLE_INFO, Sample_Toggle, 1);
	Cosmos_RegisterConfiguration("COS_SAMPLE_SIZE", "SLIDER", TEXT(SAMPLE_SIZE), TEXT(SAMPLE_SIZE_INFO), Sample_SetSize(1), 0, 2);
	Cosmos_RegisterConfiguration("COS_SAMPLE_GREETING", "CHECKBOX", "Greeting", "Says hello, then goodbye", Sample_Greet);
	-- Cosmos_RegisterConfiguration("COS_SAMPLE_OLD", "CHECKBOX", "Old option", "Removed");
	Cosmos_RegisterConfiguration("COS_SAMPLE_END", "SEPARATOR", "End of Options", "");
	MegaOption("SAMPLE_MEGA", SAMPLE_ENABLE, 1, SAMPLE_ENABLE_INFO);
end
