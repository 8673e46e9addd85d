/* win32.c: a stand-in for the Windows common file dialog (Comdlg32.dll) and the User32/GDI32
   calls that NativeMethods.cs declares. It is not Windows. It plays the dialog from a script of the
   user's actions, one a line, from the file named by WIN32STUB_INPUT, else standard input, and
   prints what the dialog shows to standard output, or appends it to the file named by
   WIN32STUB_OUTPUT. Actions: select PATH, type N, help, preview, ok, cancel. */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

#define WM_DRAWITEM 0x002B
#define WM_NOTIFY 0x004E
#define WM_INITDIALOG 0x0110
#define WM_COMMAND 0x0111
#define BN_CLICKED 0
#define ODT_BUTTON 4
#define ODT_STATIC 5
#define ODA_DRAWENTIRE 1
#define ODS_DISABLED 4
#define SWP_HIDEWINDOW 0x0080
#define DFCS_INACTIVE 0x0100
#define CDN_FIRST (0U - 601U)
#define CDN_SELCHANGE (CDN_FIRST - 1)
#define CDN_FOLDERCHANGE (CDN_FIRST - 2)
#define CDN_HELP (CDN_FIRST - 4)
#define CDN_FILEOK (CDN_FIRST - 5)
#define CDN_TYPECHANGE (CDN_FIRST - 6)
#define CDM_GETFILEPATH 0x0465
#define CDM_GETFOLDERPATH 0x0466
#define OFN_ENABLEHOOK 0x00000020
#define OFN_FILEMUSTEXIST 0x00001000
#define DWL_MSGRESULT 0
#define PATH_SIZE 4096

typedef struct window
{
	struct window *parent;
	intptr_t msgresult;
	int id, type, left, top, right, bottom, enabled, visible, dirty;
} HWND;

/* a device context: a control's own, or a memory one */
typedef struct
{
	HWND *window;
	void *selected;
} HDC;

typedef struct
{
	int left, top, right, bottom;
} RECT;

typedef struct
{
	unsigned CtlType, CtlID, itemID, itemAction, itemState;
	HWND *hwndItem;
	HDC *hDC;
	RECT rcItem;
	uintptr_t itemData;
} DRAWITEMSTRUCT;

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
/* the controls of the preview's template (PreviewDialogs.rc), dialog units taken as pixels */
static const HWND template[] = {
	{ &child, 0, 1000, ODT_STATIC, 10, 10, 140, 120 },
	{ &child, 0, 1001, 0, 10, 124, 140, 134 },
	{ &child, 0, 1002, ODT_BUTTON, 55, 136, 95, 176 },
};
static HWND controls[3];
static HDC control_dcs[3];
static char stock_icons[7];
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

/* draws each owner-drawn control that was marked to be drawn again */
static void paint(void)
{
	for (int i = 0; i < 3; i++)
	{
		HWND *control = &controls[i];
		DRAWITEMSTRUCT item = { control->type, control->id, 0, ODA_DRAWENTIRE, control->enabled ? 0 : ODS_DISABLED,
			control, &control_dcs[i], { 0, 0, control->right - control->left, control->bottom - control->top }, 0 };
		if (control->type && control->visible && control->dirty)
		{
			control->dirty = 0;
			send(WM_DRAWITEM, control->id, (intptr_t)&item);
		}
	}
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
	for (const char *p = ofn->lpstrFilter; p && *p && strlen(filter) + strlen(p) + 2 < sizeof filter; p += strlen(p) + 1)
		strcat(strcat(filter, p), "|");
	say("%s title \"%s\" filter \"%s\" index %u folder \"%s\" file \"%s\" ext \"%s\" flags 0x%08x", function,
		ofn->lpstrTitle ? ofn->lpstrTitle : "", filter, ofn->nFilterIndex, ofn->lpstrInitialDir ? ofn->lpstrInitialDir : "",
		ofn->lpstrFile ? ofn->lpstrFile : "", ofn->lpstrDefExt ? ofn->lpstrDefExt : "", ofn->Flags);
	selection[0] = 0;
	for (int i = 0; i < 3; i++)
	{
		controls[i] = template[i];
		controls[i].enabled = controls[i].visible = controls[i].dirty = 1;
		control_dcs[i].window = &controls[i];
	}
	send(WM_INITDIALOG, 0, (intptr_t)ofn);
	paint();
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
		else if (!strcmp(line, "ok") && ofn->Flags & OFN_FILEMUSTEXIST && stat(selection, &st))
			say("ok: %s does not exist", selection);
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
		else if (!strcmp(line, "preview") && controls[2].visible && controls[2].enabled)
			send(WM_COMMAND, (BN_CLICKED << 16) | 1002, (intptr_t)&controls[2]);
		else if (!strcmp(line, "preview"))
			say("preview: the button can't be clicked");
		else if (!strcmp(line, "cancel"))
			break;
		else
			say("unknown action: %s", line);
		paint();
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

HWND *GetDlgItem(HWND *hwnd, int id)
{
	return hwnd == &child && id >= 1000 && id <= 1002 ? &controls[id - 1000] : NULL;
}

int SetDlgItemTextA(HWND *hwnd, int id, const char *text)
{
	HWND *control = GetDlgItem(hwnd, id);
	if (!control)
		return 0;
	say("text %d \"%s\"", id, text ? text : "");
	return 1;
}

/* returns nonzero when the window was disabled before */
int EnableWindow(HWND *hwnd, int enable)
{
	int was_disabled = !hwnd->enabled;
	hwnd->enabled = enable != 0;
	hwnd->dirty = 1;
	say("%s %d", enable ? "enable" : "disable", hwnd->id);
	return was_disabled;
}

int IsWindowEnabled(HWND *hwnd)
{
	return hwnd->enabled;
}

int SetWindowPos(HWND *hwnd, HWND *after, int x, int y, int cx, int cy, unsigned flags)
{
	if (flags & SWP_HIDEWINDOW)
	{
		hwnd->visible = 0;
		say("hide %d", hwnd->id);
	}
	return 1;
}

int InvalidateRect(HWND *hwnd, const RECT *rect, int erase)
{
	hwnd->dirty = 1;
	return 1;
}

HDC *CreateCompatibleDC(HDC *hdc)
{
	return calloc(1, sizeof(HDC));
}

int DeleteDC(HDC *hdc)
{
	free(hdc);
	return 1;
}

/* bitmaps and icons handed from .NET are opaque: they are only held */
void *SelectObject(HDC *hdc, void *object)
{
	void *previous = hdc->selected;
	hdc->selected = object;
	return previous;
}

int DeleteObject(void *object)
{
	return object != NULL;
}

int BitBlt(HDC *hdc, int x, int y, int cx, int cy, HDC *source, int x1, int y1, unsigned rop)
{
	say("BitBlt %d %d %d %d %d", hdc->window ? hdc->window->id : 0, x, y, cx, cy);
	return 1;
}

int DrawFrameControl(HDC *hdc, RECT *rect, unsigned type, unsigned state)
{
	say("DrawFrameControl %d%s", hdc->window->id, state & DFCS_INACTIVE ? " inactive" : "");
	return 1;
}

int DrawIcon(HDC *hdc, int x, int y, void *icon)
{
	say("DrawIcon %d %d %d", hdc->window->id, x, y);
	return icon != NULL;
}

/* the stock icons, IDI_APPLICATION (32512) to IDI_SHIELD (32518) */
void *LoadIconA(void *instance, const char *name)
{
	uintptr_t id = (uintptr_t)name;
	return !instance && id >= 32512 && id <= 32518 ? &stock_icons[id - 32512] : NULL;
}
