/* Stand-in for the display manager that `InstallerHelper closeddm` ends.
 * With no argument it runs until it is ended; with /uninstallexitddm it asks every
 * running DDM to exit (SIGTERM, through pkill, which spares itself) and ends. */
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc > 1 && strcmp(argv[1], "/uninstallexitddm") == 0)
    {
        execlp("pkill", "pkill", "-x", "DDM", (char *)NULL);
        return 1;
    }
    for (;;)
        pause();
}
