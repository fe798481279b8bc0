/* Stand-in for TestPlugin, the native pad reader that src/gameController.cs imports: it reports the
   pads the start names (_SetControllers) in the <LABEL=value> payload that getControllers parses,
   none by default. A payload is a copy that the caller releases. */
#include <stdlib.h>
#include <string.h>

static char s_payload[1024];

void _SetControllers(const char *payload) { strncpy(s_payload, payload, sizeof s_payload - 1); }
void _DetectControllers(void) { }
void _GetControllers(char **buff) { *buff = strdup(s_payload); }
char *_GetNSMutableData(char *handle, int *size) { *size = (int)strlen(handle); return handle; }
char *_ReleaseNSMutableData(char *handle) { free(handle); return NULL; }
