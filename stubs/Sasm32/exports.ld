/* The stdcall name TalbeNor.dll imports PcdGetAutoSeg by. GNU ld takes an '@' in a symbol for a version, so the
   library is linked with gold, which takes this name as it stands. */
"_PcdGetAutoSeg@8" = PcdGetAutoSeg;
