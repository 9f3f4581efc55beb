/* Stand-in for Windows' user32.dll: the one entry point that Program.Main calls. Mono finds
   libuser32.so beside the exe before its own mapping. It changes nothing and returns 0. */
int SystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni)
{
    return 0;
}
