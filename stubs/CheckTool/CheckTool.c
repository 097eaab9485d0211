/*
 * Stand-in for CheckTool.dll, the native library that probes the PC's hardware (optical drive,
 * Windows version, memory, SGX, DXVA, HDCP, PAVP, HDR, 3D monitor, media player). It probes
 * nothing: the environment variable CHECKTOOL_PASS lists, separated by commas, the CheckItemEnum
 * numbers of the checks that this stand-in PC passes, as in "0,8,9". Whoever starts the program
 * sets it.
 */
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define CHECKTOOL_API __declspec(dllexport)
#else
#define CHECKTOOL_API
#endif

/* Returns 1 when type is listed in CHECKTOOL_PASS, else 0 (also when it is empty or unset). */
CHECKTOOL_API int Check(int type)
{
    const char *list = getenv("CHECKTOOL_PASS");
    char *end;
    long number;

    while (list != NULL && *list != '\0')
    {
        number = strtol(list, &end, 10);
        if (end != list && number == type)
        {
            return 1;
        }
        list = strchr(end, ',');
        if (list != NULL)
        {
            list++;
        }
    }
    return 0;
}
