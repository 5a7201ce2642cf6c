SAMPLE_ENABLE = "Enable sample";
SAMPLE_ENABLE_INFO = "Turns the sample addon on.";
SAMPLE_SIZE = "Frame size";
SAMPLE_SIZE_INFO = "Sets the <size> & shape of the sample frame.";

if ( GetLocale() == "deDE" ) then
	SAMPLE_ENABLE = "Beispiel aktivieren";
	SAMPLE_ENABLE_INFO = "Schaltet das Beispiel ein.";
end
