/* Stand-in for kernel32's WTSGetActiveConsoleSessionId under Mono, which has one session:
   Process.SessionId is 0 for every process, so the active console session is 0. */
unsigned int WTSGetActiveConsoleSessionId(void)
{
    return 0;
}
