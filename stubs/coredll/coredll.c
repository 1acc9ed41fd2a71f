/*
 * Stand-in for Windows CE's coredll.dll: only the calls Form1 makes at run time.
 * SetKMode maps the page of the LED register (0x93600C00) to a shared file, so the pointer writes
 * of Form1 land there and the bits can be read from outside: the file is named by
 * FLASHLIGHT_LED, default /tmp/flashlight-led, and the register is the 4 bytes at offset 0xC00.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdlib.h>
#include <sys/mman.h>
#include <unistd.h>

#define REGISTER_PAGE ((void *)0x93600000)
#define PAGE_SIZE 4096

static int kernel_mode;
static void *page;

int SetKMode(int mode)
{
    int previous = kernel_mode;
    if (page == NULL)
    {
        const char *path = getenv("FLASHLIGHT_LED");
        int fd = open(path ? path : "/tmp/flashlight-led", O_RDWR | O_CREAT, 0644);
        if (fd >= 0 && ftruncate(fd, PAGE_SIZE) == 0)
            page = mmap(REGISTER_PAGE, PAGE_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
        if (fd >= 0)
            close(fd);
    }
    kernel_mode = mode;
    return previous;
}

/* No desktop to copy here: ScreenShot then returns false. */
void *GetDC(void *window)
{
    return NULL;
}
