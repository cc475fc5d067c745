/* Stand-in for the Windows kernel32 entry points that the program calls (see App.config dllmap). */
