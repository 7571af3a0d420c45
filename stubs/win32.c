/*
 * Stand-in for the few Windows functions that ContextExtend and its example call, since these
 * machines have no shell32, user32 or kernel32. It is built as libshell32.so, with libuser32.so
 * and libkernel32.so linked to it, so that memory and menu handles come from one table.
 * Handles are 32-bit indexes into that table, as the callers keep them in uint.
 * Text is narrow (UTF-8): DragQueryFile reads a DROPFILES block written with fWide = 0.
 */
#define _GNU_SOURCE
#include <spawn.h>
#include <stdlib.h>
#include <string.h>

#define MF_BYPOSITION 0x400
#define MF_SEPARATOR 0x800
#define SE_ERR_FNF 2

extern char **environ;

struct item { unsigned id; char *text; };
struct menu { int count; struct item *items; };

static void *handles[65536];
static unsigned used;

static unsigned add_handle(void *p)
{
	if (!p || used + 1 >= sizeof handles / sizeof *handles)
		return 0;
	handles[++used] = p;
	return used;
}

static void *handle(unsigned h)
{
	return h && h <= used ? handles[h] : NULL;
}

/* Copies src into buf (cch characters with the terminator) and returns the characters copied;
 * without a buffer it returns the length that src needs. */
static unsigned copy_text(const char *src, char *buf, int cch)
{
	size_t n = strlen(src);
	if (!buf || cch <= 0)
		return n;
	if (n > (size_t)cch - 1)
		n = cch - 1;
	memcpy(buf, src, n);
	buf[n] = 0;
	return n;
}

/* kernel32 */

unsigned GlobalAlloc(unsigned flags, size_t bytes)
{
	return add_handle(calloc(1, bytes ? bytes : 1));
}

void *GlobalLock(unsigned h)
{
	return handle(h);
}

int GlobalUnlock(unsigned h)
{
	return 0;
}

/* shell32 */

/* DROPFILES: pFiles, the offset of the file list, is its first field. The list is a run of
 * zero-terminated paths ended by an empty one. */
unsigned DragQueryFile(unsigned hDrop, unsigned iFile, char *buffer, int cch)
{
	char *block = handle(hDrop), *path;
	unsigned index = 0;
	if (!block)
		return 0;
	for (path = block + *(unsigned *)block; *path; path += strlen(path) + 1, index++)
		if (index == iFile)
			return copy_text(path, buffer, cch);
	return iFile == 0xFFFFFFFF ? index : 0;
}

/* Runs lpFile with lpParameters as its one argument, in lpDirectory. Above 32 is success. */
int ShellExecute(int hwnd, const char *lpOperation, const char *lpFile,
	const char *lpParameters, const char *lpDirectory, int nShowCmd)
{
	char *argv[] = { (char *)lpFile, (char *)lpParameters, NULL };
	posix_spawn_file_actions_t actions;
	pid_t pid;
	int failed;
	if (!lpFile || !*lpFile)
		return SE_ERR_FNF;
	if (!lpParameters || !*lpParameters)
		argv[1] = NULL;
	posix_spawn_file_actions_init(&actions);
	if (lpDirectory && *lpDirectory)
		posix_spawn_file_actions_addchdir_np(&actions, lpDirectory);
	failed = posix_spawnp(&pid, lpFile, &actions, NULL, argv, environ);
	posix_spawn_file_actions_destroy(&actions);
	return failed ? SE_ERR_FNF : 33;
}

/* user32 */

int CreatePopupMenu(void)
{
	return add_handle(calloc(1, sizeof(struct menu)));
}

/* Inserts by position; a position past the end appends. Separators keep no text. */
int InsertMenu(unsigned hMenu, unsigned wPosition, unsigned wFlags, unsigned wIDNewItem,
	const char *lpNewItem)
{
	struct menu *menu = handle(hMenu);
	struct item *items;
	if (!menu || !(wFlags & MF_BYPOSITION))
		return 0;
	items = realloc(menu->items, (menu->count + 1) * sizeof *items);
	if (!items)
		return 0;
	menu->items = items;
	if (wPosition > (unsigned)menu->count)
		wPosition = menu->count;
	memmove(items + wPosition + 1, items + wPosition, (menu->count - wPosition) * sizeof *items);
	items[wPosition].id = wIDNewItem;
	items[wPosition].text = strdup(wFlags & MF_SEPARATOR || !lpNewItem ? "" : lpNewItem);
	menu->count++;
	return 1;
}

int GetMenuItemCount(unsigned hMenu)
{
	struct menu *menu = handle(hMenu);
	return menu ? menu->count : -1;
}

static struct item *menu_item(unsigned hMenu, int nPos)
{
	struct menu *menu = handle(hMenu);
	return menu && nPos >= 0 && nPos < menu->count ? &menu->items[nPos] : NULL;
}

unsigned GetMenuItemID(unsigned hMenu, int nPos)
{
	struct item *item = menu_item(hMenu, nPos);
	return item ? item->id : 0xFFFFFFFF;
}

/* Reads the item at position uIDItem, the only way its callers ask. */
int GetMenuString(unsigned hMenu, unsigned uIDItem, char *lpString, int cchMax, unsigned flags)
{
	struct item *item = menu_item(hMenu, uIDItem);
	return item ? copy_text(item->text, lpString, cchMax) : 0;
}
