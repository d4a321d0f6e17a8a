/* Stand-in for the configurator client library (configuratorclie64.dll, 32-bit genuaw.dll) that 010
 * ConfiguratorClientWrapp64 / ConfiguratorClientWrapper call. The real library scans the network by UDP broadcast and
 * multicast; this one asks the drives named by the setting CONFIGURATOR_DRIVES (environment, "address:port,...",
 * default 127.0.0.1:65381, this machine) with a UDP scan request, and reports through the callback each one that
 * answers and whose brand passes the message filter. The drive stand-in (stubs/DriveStandIn) answers with its
 * IP (4 bytes), MAC (6 bytes) and brand (NUL-ended). It keeps the targets found (told apart by MAC) since the last
 * RemoveAllConfigurations, and reports a new one with CALLBACK_NEW_TARGET_FOUND, one it already holds with
 * CALLBACK_CONFIGURATION_EXISTS. Built with gcc by the test project (SUT.Tests.csproj). */
#include <arpa/inet.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define DEFSIZE 256
#define CALLBACK_START 10
#define CALLBACK_NEW_TARGET_FOUND 20
#define CALLBACK_CONFIGURATION_EXISTS -20
#define CALLBACK_END 100
#define MAX_FILTERS 32
#define MAX_TARGETS 64

typedef struct { char BrandID[DEFSIZE]; } BrandIDType;
typedef struct { unsigned char IP[4]; unsigned char MAC[6]; } MainConfigurationType;
typedef void (*ScanRequestCallback)(void *target, int code, int status);

static BrandIDType filters[MAX_FILTERS];
static int filterCount;
static unsigned char targets[MAX_TARGETS][6];
static int targetCount;

int InitializeLib(void) { filterCount = 0; return 0; }
int DeinitializeLib(void) { return 0; }

/* Forgets the targets found */
void RemoveAllConfigurations(void) { targetCount = 0; }

int SetMessageFilter(BrandIDType *ids, int count)
{
    filterCount = count < MAX_FILTERS ? count : MAX_FILTERS;
    memcpy(filters, ids, sizeof(BrandIDType) * filterCount);
    return 0;
}

/* The addresses of the real scan (this machine, broadcast, multicast, response port): CONFIGURATOR_DRIVES replaces them */
void SetResponseRequestPacket(unsigned char response) { (void)response; }
int SetSourceAddress(void *address, unsigned char size) { (void)address; (void)size; return 0; }
int SetDestinationAddress(void *address, unsigned char size) { (void)address; (void)size; return 0; }
int SetTargetResponseAddress(void *address, int size, int port) { (void)address; (void)size; (void)port; return 0; }

/* Whether the target is already held; holds it if not */
static int TargetKnown(const unsigned char *mac)
{
    int i;
    for (i = 0; i < targetCount; i++)
        if (memcmp(targets[i], mac, 6) == 0)
            return 1;
    if (targetCount < MAX_TARGETS)
        memcpy(targets[targetCount++], mac, 6);
    return 0;
}

static int BrandPasses(const char *brand)
{
    int i;
    if (filterCount == 0)
        return 1;
    for (i = 0; i < filterCount; i++)
        if (strncmp(filters[i].BrandID, brand, DEFSIZE) == 0)
            return 1;
    return 0;
}

int SendScanRequest(ScanRequestCallback callback)
{
    const char *setting = getenv("CONFIGURATOR_DRIVES");
    char drives[1024], *entry, *rest;
    struct timeval timeout = { 0, 300000 };
    unsigned char reply[512];
    int sock = socket(AF_INET, SOCK_DGRAM, 0);
    if (sock < 0)
        return -1;
    setsockopt(sock, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof(timeout));
    strncpy(drives, setting != NULL ? setting : "127.0.0.1:65381", sizeof(drives) - 1);
    drives[sizeof(drives) - 1] = 0;
    callback(NULL, CALLBACK_START, 0);
    for (entry = strtok_r(drives, ",", &rest); entry != NULL; entry = strtok_r(NULL, ",", &rest))
    {
        struct sockaddr_in drive;
        char *colon = strchr(entry, ':');
        memset(&drive, 0, sizeof(drive));
        drive.sin_family = AF_INET;
        drive.sin_port = htons(colon != NULL ? atoi(colon + 1) : 65381);
        if (colon != NULL)
            *colon = 0;
        if (inet_pton(AF_INET, entry, &drive.sin_addr) == 1)
            sendto(sock, "SCAN", 4, 0, (struct sockaddr *)&drive, sizeof(drive));
    }
    for (;;)
    {
        MainConfigurationType target;
        ssize_t size = recv(sock, reply, sizeof(reply) - 1, 0);
        if (size < 0)
            break;
        if (size < 10)
            continue;
        reply[size] = 0;
        if (!BrandPasses((const char *)reply + 10))
            continue;
        memcpy(target.IP, reply, 4);
        memcpy(target.MAC, reply + 4, 6);
        callback(&target, TargetKnown(target.MAC) ? CALLBACK_CONFIGURATION_EXISTS : CALLBACK_NEW_TARGET_FOUND, 0);
    }
    close(sock);
    callback(NULL, CALLBACK_END, 0);
    return 0;
}
