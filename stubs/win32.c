/* win32.c: a stand-in for the Windows common file dialog (Comdlg32.dll) and the User32/GDI32
   calls that Module1.cs declares. It is not Windows. It plays the dialog from a script of the
   user's actions, one a line, from the file named by WIN32STUB_INPUT, else standard input, and
   prints what the dialog shows to standard output, or appends it to the file named by
   WIN32STUB_OUTPUT. Actions: select PATH, type N, help, ok, cancel. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

#define WM_NOTIFY 0x004E
#define WM_INITDIALOG 0x0110
#define CDN_FIRST (0U - 601U)
#define CDN_SELCHANGE (CDN_FIRST - 1)
#define CDN_FOLDERCHANGE (CDN_FIRST - 2)
#define CDN_HELP (CDN_FIRST - 4)
#define CDN_FILEOK (CDN_FIRST - 5)
#define CDN_TYPECHANGE (CDN_FIRST - 6)
#define CDM_GETFILEPATH 0x0465
#define CDM_GETFOLDERPATH 0x0466
#define OFN_ENABLEHOOK 0x00000020
#define DWL_MSGRESULT 0
#define PATH_SIZE 4096

typedef struct window
{
	struct window *parent;
	intptr_t msgresult;
} HWND;

typedef int (*HOOKPROC)(HWND *hdlg, unsigned msg, uintptr_t wParam, intptr_t lParam);

typedef struct
{
	uint32_t lStructSize;
	void *hwndOwner, *hInstance;
	const char *lpstrFilter;
	char *lpstrCustomFilter;
	uint32_t nMaxCustFilter, nFilterIndex;
	char *lpstrFile;
	uint32_t nMaxFile;
	char *lpstrFileTitle;
	uint32_t nMaxFileTitle;
	const char *lpstrInitialDir, *lpstrTitle;
	uint32_t Flags;
	uint16_t nFileOffset, nFileExtension;
	const char *lpstrDefExt;
	intptr_t lCustData;
	HOOKPROC lpfnHook;
	const char *lpTemplateName;
	void *pvReserved;
	uint32_t dwReserved, FlagsEx;
} OPENFILENAMEA;

typedef struct
{
	HWND *hwndFrom;
	uintptr_t idFrom;
	unsigned code;
} NMHDR;

typedef struct
{
	NMHDR hdr;
	OPENFILENAMEA *lpOFN;
	char *pszFile;
} OFNOTIFYA;

/* the file dialog, and the hook's child window in it */
static HWND dialog, child = { &dialog, 0 };
static OPENFILENAMEA *ofn;
static char folder[PATH_SIZE], selection[PATH_SIZE];
static FILE *out;

static void say(const char *format, ...)
{
	va_list args;
	va_start(args, format);
	vfprintf(out ? out : stdout, format, args);
	va_end(args);
	fputc('\n', out ? out : stdout);
	fflush(out ? out : stdout);
}

static int send(unsigned msg, uintptr_t wParam, intptr_t lParam)
{
	return ofn->Flags & OFN_ENABLEHOOK ? ofn->lpfnHook(&child, msg, wParam, lParam) : 0;
}

static int notify(unsigned code)
{
	OFNOTIFYA notification = { { &dialog, 0, code }, ofn, NULL };
	return send(WM_NOTIFY, 0, (intptr_t)&notification);
}

static void open_folder(const char *path)
{
	snprintf(folder, PATH_SIZE, "%s", path ? path : "");
	say("folder %s", folder);
	notify(CDN_FOLDERCHANGE);
}

static int run(const char *function, OPENFILENAMEA *lpofn)
{
	char line[PATH_SIZE + 16], filter[PATH_SIZE] = "";
	const char *input = getenv("WIN32STUB_INPUT"), *output = getenv("WIN32STUB_OUTPUT");
	FILE *in = input ? fopen(input, "r") : stdin;
	struct stat st;
	int result = 0;

	out = output ? fopen(output, "a") : stdout;
	ofn = lpofn;
	for (const char *p = ofn->lpstrFilter; p && *p; p += strlen(p) + 1)
		strcat(strcat(filter, p), "|");
	say("%s title \"%s\" filter \"%s\" index %u folder \"%s\" file \"%s\" ext \"%s\" flags 0x%08x", function,
		ofn->lpstrTitle ? ofn->lpstrTitle : "", filter, ofn->nFilterIndex, ofn->lpstrInitialDir ? ofn->lpstrInitialDir : "",
		ofn->lpstrFile ? ofn->lpstrFile : "", ofn->lpstrDefExt ? ofn->lpstrDefExt : "", ofn->Flags);
	selection[0] = 0;
	send(WM_INITDIALOG, 0, (intptr_t)ofn);
	if (ofn->lpstrInitialDir && *ofn->lpstrInitialDir)
		open_folder(ofn->lpstrInitialDir);
	else
		open_folder(getcwd(line, sizeof line));
	while (in && fgets(line, sizeof line, in))
	{
		line[strcspn(line, "\r\n")] = 0;
		if (!strncmp(line, "select ", 7) && !stat(line + 7, &st) && S_ISDIR(st.st_mode))
			open_folder(line + 7);
		else if (!strncmp(line, "select ", 7))
		{
			snprintf(selection, PATH_SIZE, "%s", line + 7);
			say("select %s", selection);
			notify(CDN_SELCHANGE);
		}
		else if (!strncmp(line, "type ", 5))
		{
			ofn->nFilterIndex = atoi(line + 5);
			notify(CDN_TYPECHANGE);
		}
		else if (!strcmp(line, "help"))
			notify(CDN_HELP);
		else if (!strcmp(line, "ok") && !selection[0])
			say("ok: no file selected");
		else if (!strcmp(line, "ok"))
		{
			snprintf(ofn->lpstrFile, ofn->nMaxFile, "%s", selection);
			child.msgresult = 0;
			if (!notify(CDN_FILEOK) && !child.msgresult)
			{
				result = 1;
				break;
			}
		}
		else if (!strcmp(line, "cancel"))
			break;
		else
			say("unknown action: %s", line);
	}
	if (result)
		say("OK %s", selection);
	else
		say("Cancel");
	if (input && in)
		fclose(in);
	if (output)
		fclose(out);
	out = NULL;
	return result;
}

int GetOpenFileNameA(OPENFILENAMEA *lpofn)
{
	return run("GetOpenFileNameA", lpofn);
}

int GetSaveFileNameA(OPENFILENAMEA *lpofn)
{
	return run("GetSaveFileNameA", lpofn);
}

/* answers CDM_GETFILEPATH and CDM_GETFOLDERPATH with the size that the path needs */
int SendMessageA(HWND *hwnd, unsigned msg, unsigned wParam, intptr_t lParam)
{
	const char *path = msg == CDM_GETFILEPATH ? selection : msg == CDM_GETFOLDERPATH ? folder : NULL;
	if (hwnd != &dialog || !path)
		return 0;
	snprintf((char *)lParam, wParam, "%s", path);
	return (int)strlen(path) + 1;
}

HWND *GetParent(HWND *hwnd)
{
	return hwnd->parent;
}

int SetWindowLongA(HWND *hwnd, int index, int value)
{
	int previous = (int)hwnd->msgresult;
	if (index != DWL_MSGRESULT)
		return 0;
	hwnd->msgresult = value;
	return previous;
}

/* no window of this stand-in is active before its dialog runs */
HWND *GetActiveWindow(void)
{
	return NULL;
}
