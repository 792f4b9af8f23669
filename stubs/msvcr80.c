/* Stand-in for the VC++ 2005 runtime (MSVCR80.dll) on Linux: operator new and delete over malloc
 * and free. memcmp, strlen and memmove come from the C library that this links. */
#include <stdlib.h>

void *new(unsigned size) { return malloc(size); }

void delete(void *block) { free(block); }
