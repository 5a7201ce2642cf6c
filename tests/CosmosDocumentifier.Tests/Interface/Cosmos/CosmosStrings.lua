-- Sample Cosmos string table
COS_SEP_MAIN = "Main Options";
COS_SEP_MAIN_INFO = "Options of the sample addon.\nSet them in the Cosmos window.";
