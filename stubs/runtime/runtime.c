/*
 * Stand-in for the device runtime Runtime.dll (the controller's bytecode interpreter), which is
 * not in the repository. 004_Emulator and 006_UnitTests load it through DllImport("Runtime.dll").
 *
 * It runs the [Program] records that cscript writes: line records "labelHi labelLo len body 0x0A"
 * up to the end record "labelHi labelLo 02 FF", opcodes 0x80-0xFF as 001_ScriptBuilder's Opcode
 * enum gives them, expressions in ASCII with the compiler's names (globals "aa", locals "a",
 * functions "AA"). It covers the core language: int and float values, char arrays as strings,
 * global and local variables, PRINT, FORMAT, INC/DEC, IF, WHILE, FOR, LOOP/EXIT, GOTO, SELECT,
 * functions, END, SLEEP (milliseconds), the maths built-ins, and CLS, SET, LINE and FRAME on a
 * 240x128 dot buffer whose changed pages (240 column bytes, bit 0 at the top) go to the display
 * callback. Hardware statements (ports, drives, serial, SMS...) are skipped and read as 0.
 *
 * Built by Runtime.targets: gcc -shared -fPIC -O2 -o bin/Runtime.dll runtime.c -lpthread -lm
 */
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define OK 0
#define FAULT -1

enum
{
    opIF = 0x80, opTHEN, opELSE, opELSEIF, opENDIF, opCASE, opSELECT, opENDSELECT, opLOOP, opENDLOOP,
    opWHILE, opENDWHILE, opFOR, opTO, opSTEP, opENDFOR, opON, opGOTO, opCALL, opEXIT, opRETURN,
    opFUNCTION, opENDFUNCTION, opNEW, opCLASS, opENDCLASS, opINT, opTASK, opWAIT, opSLEEP, opEND,
    opCLS, opFONT, opCOLOR, opLOCATE, opGRAFIX, opOPEN, opFIND, opREAD, opWRITE, opINPUT, opPRINT,
    opFLUSH, opCLOSE, opINC, opDEC, opSEND, opRECV, opLOAD, opSTORE, opSOUND, opFORMAT, opINSERT,
    opDELETE, opSENDSMS, opRECVSMS, opSETSERIAL, opSETPWM, opSETDRIVE, opSETCLOCK, opSETUPLINK,
    opSETTRIGGER, opSETCOUNTER, opSETDISPLAY, opSETNETWORK, opBOOL, opCHAR, opBYTE, opWORD, opINT16,
    opINT32, opFLOAT, opERR, opMSG, opRXD, opADC, opPWM, opPORT, opREGS, opTICKS, opDATE, opYEAR,
    opMONTH, opDAY, opTIME, opHOUR, opMINUTE, opSECOND, opTIMER, opENABLED, opELAPSED, opCOUNTER,
    opINCR, opDRIVE, opSPEED, opSLOPE, opMOVE, opDEG, opRAD, opSIN, opCOS, opTAN, opATN, opSQR, opEXP,
    opLOG, opLO, opHI, opABS, opSIGN, opTRUNC, opROUND, opMIN, opMAX, opPOW, opLEN, opVAL, opPOS,
    opEOF, opSYSINFO, opCR, opNL, opESC, opCHR, opBIN, opHEX, opUSING
};

/* what a statement tells the line loop */
enum { A_NEXT, A_JUMP, A_SKIP, A_RETURN, A_END };

typedef int (*DeviceCallback)(int device, const char *text);
typedef int (*DisplayCallback)(int page, const unsigned char *data, int count);

typedef struct { int f; int i; double d; } Value;
typedef struct { int type; int arr; int n; int alias; Value *v; } Var;
/* end: the matching closer (or opener) line; next: the next ELSEIF/ELSE/CASE of the block */
typedef struct { int label; int len; int end; int next; int loop; unsigned char *s; } Line;

static DeviceCallback device_out;
static DisplayCallback display_out;
static Line *lines;
static int nlines;
static int funcs[676];
static Var globals[676];
static Var *locals;
static const unsigned char *P, *E;
static Value ret;
static int jpc, jpos;
static volatile int stop;
static pthread_t thread;
static int started;
static unsigned char lcd[16 * 240];
static int dirty;
static struct timespec t0;

static Value cond(void);
static Value expr(void);
static int run(int pc, int pos);

static Value mki(int i) { Value v = { 0, i, i }; return v; }
static Value mkf(double d) { Value v = { 1, (int)d, d }; return v; }
static double num(Value v) { return v.f ? v.d : v.i; }
static int toint(Value v) { return v.f ? (int)v.d : v.i; }
static int isnum(int c) { return c >= '0' && c <= '9'; }
static int islow(int c) { return c >= 'a' && c <= 'z'; }

/* a value as a variable of the given type holds it */
static Value store(int type, Value v)
{
    int i = toint(v);

    if (type == opFLOAT)
        return mkf(num(v));
    if (type == opBOOL)
        i = i != 0;
    else if (type == opCHAR || type == opBYTE)
        i &= 0xFF;
    else if (type == opWORD)
        i &= 0xFFFF;
    else if (type == opINT16)
        i = (short)i;
    return mki(i);
}

static void alloc(Var *v, int type, int n)
{
    int i;

    if (!v->alias)
        free(v->v);
    v->v = malloc(n * sizeof(Value));
    for (i = 0; i < n; i++)
        v->v[i] = store(type, mki(0));
    v->type = type;
    v->n = n;
    v->arr = 0;
    v->alias = 0;
}

static void settext(Var *v, const char *s)
{
    int i;

    for (i = 0; i < v->n - 1 && s[i]; i++)
        v->v[i] = mki((unsigned char)s[i]);
    v->v[i] = mki(0);
}

/* a variable name at P: two letters a global, one letter a local of the current function */
static Var *var(void)
{
    static Var none;
    Var *v = &none;
    int c = *P++;

    if (islow(*P))
        v = &globals[(c - 'a') * 26 + (*P++ - 'a')];
    else if (isnum(*P))
        P++; /* class field, not covered */
    else if (locals && c - 'a' < 26)
        v = &locals[c - 'a'];
    if (!v->v)
        alloc(v, opINT32, 1);
    return v;
}

static Value *ref(Var **pv, int *sub)
{
    static Value junk;
    Var *v = var();
    int i = 0;

    if (*P == '[')
    {
        P++;
        i = toint(cond());
        P++;
        if (sub)
            *sub = 1;
    }
    if (pv)
        *pv = v;
    return i >= 0 && i < v->n ? &v->v[i] : &junk;
}

/* a string constant ("text\0) or a char array variable at P */
static char *text(char *buf, int size)
{
    int k = 0, i;
    Var *v;

    if (*P == '"')
    {
        for (P++; P < E && *P; P++)
            if (k < size - 1)
                buf[k++] = *P;
        P++;
    }
    else if (islow(*P))
    {
        v = var();
        for (i = 0; i < v->n && v->v[i].i && k < size - 1; i++)
            buf[k++] = (char)v->v[i].i;
    }
    buf[k] = 0;
    return buf;
}

static Value binop(int op, Value a, Value b)
{
    double x = num(a), y = num(b);

    if (a.f || b.f)
    {
        switch (op)
        {
        case '+': return mkf(x + y);
        case '-': return mkf(x - y);
        case '*': return mkf(x * y);
        case '/': return mkf(y != 0 ? x / y : 0);
        }
        a = mki((int)x);
        b = mki((int)y);
    }
    switch (op)
    {
    case '+': return mki((int)((unsigned)a.i + (unsigned)b.i));
    case '-': return mki((int)((unsigned)a.i - (unsigned)b.i));
    case '*': return mki((int)((unsigned)a.i * (unsigned)b.i));
    case '/': return mki(b.i == 0 ? 0 : b.i == -1 ? (int)(0u - (unsigned)a.i) : a.i / b.i);
    case '%': return mki(b.i == 0 || b.i == -1 ? 0 : a.i % b.i);
    case 'L': return mki((int)((unsigned)a.i << (b.i & 31)));
    case 'R': return mki(a.i >> (b.i & 31));
    case '&': return mki(a.i & b.i);
    case '|': return mki(a.i | b.i);
    case '^': return mki(a.i ^ b.i);
    case '=': return mki(x == y);
    case 'n': return mki(x != y);
    case '<': return mki(x < y);
    case 'l': return mki(x <= y);
    case '>': return mki(x > y);
    case 'g': return mki(x >= y);
    }
    return mki(0);
}

static int ticks(void)
{
    struct timespec t;

    clock_gettime(CLOCK_MONOTONIC, &t);
    return (int)((t.tv_sec - t0.tv_sec) * 1000 + (t.tv_nsec - t0.tv_nsec) / 1000000);
}

/* calls function id with the arguments at P; array arguments are passed by reference */
static Value invoke(int id)
{
    Var frame[26], tmp[26], *saved = locals, *v;
    Value val[26], r = mki(0);
    int fl = id >= 0 && id < 676 ? funcs[id] : -1, n = 0, k, t, type = 0;
    const unsigned char *s, *sp, *se;
    char buf[1024];

    memset(frame, 0, sizeof frame);
    memset(tmp, 0, sizeof tmp);
    for (P++; P < E && *P != ')'; n += n < 25)
    {
        s = P;
        if (*P == '"')
        {
            text(buf, sizeof buf);
            alloc(&tmp[n], opCHAR, (int)strlen(buf) + 1);
            tmp[n].arr = 1;
            settext(&tmp[n], buf);
        }
        else if (!(islow(*P) && (v = var())->arr && (*P == ',' || *P == ')')))
        {
            P = s;
            val[n] = expr();
        }
        else
        {
            tmp[n] = *v;
            tmp[n].alias = 1;
        }
        if (*P == ',')
            P++;
    }
    P++;
    if (fl < 0)
        return r;
    sp = P;
    se = E;
    P = lines[fl].s + 1;
    E = lines[fl].s + lines[fl].len;
    if (*P >= opBOOL && *P <= opFLOAT)
        type = *P++;
    P += 2;
    locals = frame;
    if (*P == '(')
        P++;
    for (k = 0; P < E && *P != ')'; k++)
    {
        t = *P++;
        v = &frame[(*P++ - 'a') % 26];
        if (*P == '[')
            P += 2;
        if (k < n && tmp[k].v)
        {
            *v = tmp[k];
            tmp[k].v = NULL;
        }
        else if (k < n)
        {
            alloc(v, t, 1);
            v->v[0] = store(t, val[k]);
        }
        if (*P == '=' && P[1] == '"')
        {
            P++;
            text(buf, sizeof buf);
            if (k >= n)
            {
                alloc(v, t, (int)strlen(buf) + 1);
                v->arr = 1;
                settext(v, buf);
            }
        }
        else if (*P == '=')
        {
            P++;
            r = expr();
            if (k >= n)
            {
                alloc(v, t, 1);
                v->v[0] = store(t, r);
            }
            r = mki(0);
        }
        if (*P == ',')
            P++;
    }
    if (run(fl + 1, 0) == A_RETURN)
        r = ret;
    for (k = 0; k < 26; k++)
    {
        if (!frame[k].alias)
            free(frame[k].v);
        if (!tmp[k].alias)
            free(tmp[k].v);
    }
    locals = saved;
    P = sp;
    E = se;
    return type ? store(type, r) : r;
}

static Value builtin(int c)
{
    Value a = mki(0), b = mki(0);
    char s1[1024], s2[1024], *f;
    double x;
    Var *v;

    P++;
    if (c == opLEN)
    {
        if (*P == '"')
            a = mki((int)strlen(text(s1, sizeof s1)));
        else
        {
            const unsigned char *s = P;
            v = var();
            P = s;
            a = mki(v->type == opCHAR ? (int)strlen(text(s1, sizeof s1)) : v->n);
        }
    }
    else if (c == opVAL || c == opPOS)
    {
        text(s1, sizeof s1);
        if (c == opPOS)
        {
            P++;
            text(s2, sizeof s2);
        }
        if (*P == ',')
        {
            P++;
            b = expr();
        }
        if (c == opVAL)
            a = strchr(s1, '.') ? mkf(atof(s1)) : mki((int)strtol(s1, NULL, b.i ? b.i : 10));
        else
        {
            f = b.i >= 0 && b.i < (int)strlen(s1) ? strstr(s1 + b.i, s2) : NULL;
            a = mki(f ? (int)(f - s1) : -1);
        }
    }
    else
    {
        a = expr();
        if (*P == ',')
        {
            P++;
            b = expr();
        }
    }
    if (*P == ')')
        P++;
    x = num(a);
    switch (c)
    {
    case opDEG: return mkf(x * 180 / M_PI);
    case opRAD: return mkf(x * M_PI / 180);
    case opSIN: return mkf(sin(x));
    case opCOS: return mkf(cos(x));
    case opTAN: return mkf(tan(x));
    case opATN: return mkf(atan(x));
    case opSQR: return mkf(sqrt(x));
    case opEXP: return mkf(exp(x));
    case opLOG: return mkf(log(x));
    case opLO: return mki(toint(a) & 0xFF);
    case opHI: return mki((toint(a) >> 8) & 0xFF);
    case opABS: return a.f ? mkf(fabs(x)) : mki(abs(a.i));
    case opSIGN: return mki((x > 0) - (x < 0));
    case opTRUNC: return mki((int)x);
    case opROUND: return mki((int)lround(x));
    case opMIN: return (a.f || b.f) ? mkf(fmin(x, num(b))) : mki(a.i < b.i ? a.i : b.i);
    case opMAX: return (a.f || b.f) ? mkf(fmax(x, num(b))) : mki(a.i > b.i ? a.i : b.i);
    case opPOW: return (a.f || b.f) ? mkf(pow(x, num(b))) : mki((int)pow(x, num(b)));
    case opLEN: case opVAL: case opPOS: return a;
    }
    return mki(0);
}

static Value factor(void)
{
    Value v;
    int c = *P;

    if (P >= E)
        return mki(0);
    if (c == '$')
    {
        P++;
        return mki((int)strtoul((const char *)P, (char **)&P, 16));
    }
    if (isnum(c))
    {
        const unsigned char *s = P;
        while (isnum(*P))
            P++;
        if (*P == '.' && isnum(P[1]))
            return mkf(strtod((const char *)s, (char **)&P));
        return mki(atoi((const char *)s));
    }
    if (islow(c))
        return *ref(NULL, NULL);
    if (c >= 'A' && c <= 'Z')
    {
        P += 2;
        return invoke((c - 'A') * 26 + (P[-1] - 'A'));
    }
    P++;
    switch (c)
    {
    case '-': v = factor(); return v.f ? mkf(-v.d) : mki((int)(0u - (unsigned)v.i));
    case '~': return mki(~toint(factor()));
    case '!': return mki(num(factor()) == 0);
    case '(': v = cond(); if (*P == ')') P++; return v;
    case opCR: return mki(13);
    case opNL: return mki(10);
    case opESC: return mki(27);
    case opTICKS: if (!isnum(*P)) return mki(ticks()); break;
    }
    if (c >= opDEG && c <= opSYSINFO)
        return builtin(c);
    /* hardware values (ports, timers, date...) read as 0 */
    while (isnum(*P))
        P++;
    if (*P == '[')
    {
        P++;
        cond();
        P++;
    }
    if (*P == '.')
        for (P++, c = *P++; isnum(c) && isnum(*P); P++);
    return mki(0);
}

static Value term(void)
{
    Value v = factor();
    int op;

    for (;;)
    {
        op = *P;
        if ((op == '<' || op == '>') && P[1] == op)
            op = *P++ == '<' ? 'L' : 'R';
        else if (op != '*' && op != '/' && op != '%' && op != '&')
            break;
        P++;
        v = binop(op, v, factor());
    }
    return v;
}

static Value expr(void)
{
    Value v = term();
    int op;

    while ((op = *P) == '+' || op == '-' || op == '|' || op == '^')
    {
        P++;
        v = binop(op, v, term());
    }
    return v;
}

static Value cond(void)
{
    Value v = expr();
    int op = *P;

    if (op == '=' && P[1] == '=')
        op = '=';
    else if (op == '<' && P[1] == '>')
        op = 'n';
    else if (op == '<' && P[1] == '=')
        op = 'l';
    else if (op == '>' && P[1] == '=')
        op = 'g';
    else if (op != '<' && op != '>')
        return v;
    P += (op == '<' || op == '>') ? 1 : 2;
    return binop(op, v, expr());
}

/* skips a statement that is not covered, up to the next ':' */
static void skip(void)
{
    int depth = 0;

    do
    {
        if (*P == '"')
            while (P < E && *P)
                P++;
        else if (*P == '(' || *P == '[')
            depth++;
        else if (*P == ')' || *P == ']')
            depth--;
        P++;
    }
    while (P < E && (*P != ':' || depth > 0));
}

static int jump(int pc, int pos)
{
    jpc = pc;
    jpos = pos;
    return A_JUMP;
}

/* one PRINT or FORMAT item appended to out */
static int item(char *out, int n, int size)
{
    char buf[1024], fmt[64];
    const unsigned char *s = P;
    int c = *P, i;
    Value x;
    Var *v;

    buf[0] = 0;
    if (c == '"')
        text(buf, sizeof buf);
    else if (c == opCR || c == opNL || c == opESC)
    {
        P++;
        sprintf(buf, "%c", c == opCR ? 13 : c == opNL ? 10 : 27);
    }
    else if (c == opCHR || c == opBIN || c == opHEX || c == opUSING)
    {
        P += 2;
        if (c == opUSING)
        {
            text(fmt, sizeof fmt);
            P++;
        }
        x = expr();
        P++;
        if (c == opCHR)
            sprintf(buf, "%c", toint(x));
        else if (c == opHEX)
            sprintf(buf, "%X", toint(x));
        else if (c == opUSING)
            sprintf(buf, "%*.*f", (int)strlen(fmt), strchr(fmt, '.') ? (int)strlen(strchr(fmt, '.') + 1) : 0, num(x));
        else
        {
            for (i = 31; i > 0 && !((unsigned)toint(x) >> i & 1); i--);
            for (; i >= 0; i--)
                strcat(buf, (unsigned)toint(x) >> i & 1 ? "1" : "0");
        }
    }
    else if (islow(c) && (v = var())->arr && v->type == opCHAR && *P != '[')
    {
        P = s;
        text(buf, sizeof buf);
    }
    else
    {
        P = s;
        x = expr();
        if (x.f)
            sprintf(buf, "%g", x.d);
        else
            sprintf(buf, "%d", x.i);
    }
    for (i = 0; buf[i] && n < size - 1; i++)
        out[n++] = buf[i];
    return n;
}

static void print(void)
{
    char out[4096];
    int n = 0, dev = 0;

    if (*P == '#')
    {
        P++;
        dev = toint(expr());
        P++;
    }
    for (;;)
    {
        n = item(out, n, sizeof out);
        if (*P != ',')
            break;
        P++;
    }
    out[n] = 0;
    if (device_out)
        device_out(dev, out);
}

static void format(void)
{
    char out[4096];
    int n = 0;
    Var *v = var();

    while (*P == ',')
    {
        P++;
        n = item(out, n, sizeof out);
    }
    out[n] = 0;
    settext(v, out);
}

static void flush(void)
{
    int page;

    for (page = 0; page < 16; page++)
        if (dirty & (1 << page) && display_out)
            display_out(page, lcd + page * 240, 240);
    dirty = 0;
}

static void dot(int x, int y, int c)
{
    if (x < 0 || x >= 240 || y < 0 || y >= 128)
        return;
    if (c)
        lcd[(y / 8) * 240 + x] |= 1 << (y % 8);
    else
        lcd[(y / 8) * 240 + x] &= ~(1 << (y % 8));
    dirty |= 1 << (y / 8);
}

static void line(int x0, int y0, int x1, int y1, int c)
{
    int dx = abs(x1 - x0), dy = -abs(y1 - y0), sx = x0 < x1 ? 1 : -1, sy = y0 < y1 ? 1 : -1;
    int err = dx + dy, e2;

    for (;;)
    {
        dot(x0, y0, c);
        if (x0 == x1 && y0 == y1)
            break;
        e2 = 2 * err;
        if (e2 >= dy)
        {
            err += dy;
            x0 += sx;
        }
        if (e2 <= dx)
        {
            err += dx;
            y0 += sy;
        }
    }
}

/* GRAFIX sub-command: SET x,y  LINE x1,y1,x2,y2[,c]  FRAME x1,y1,x2,y2[,c]; c 0 clears */
static void grafix(void)
{
    int g = *P++ - '0', a[5] = { 0, 0, 0, 0, 1 }, n = 0;

    while (*P == ',' && n < 5)
    {
        P++;
        a[n++] = toint(expr());
    }
    if (g == 0)
        dot(a[0], a[1], 1);
    else if (g == 2)
        line(a[0], a[1], a[2], a[3], a[4]);
    else if (g == 3)
    {
        line(a[0], a[1], a[2], a[1], a[4]);
        line(a[2], a[1], a[2], a[3], a[4]);
        line(a[2], a[3], a[0], a[3], a[4]);
        line(a[0], a[3], a[0], a[1], a[4]);
    }
    flush();
}

static int declare(void)
{
    char buf[1024];
    int type = *P++, n, k, i;
    Value x;
    Var *v;

    for (;;)
    {
        v = var();
        n = 0;
        if (*P == '[')
        {
            P++;
            n = toint(expr());
            P++;
        }
        alloc(v, type, n > 0 ? n : 1);
        v->arr = n > 0;
        if (*P == '=' && P[1] == '{')
        {
            P++;
            for (k = 0; *P == '{' || *P == ','; )
            {
                P++;
                if (*P == '"')
                {
                    text(buf, sizeof buf);
                    for (i = 0; buf[i]; i++, k++)
                        if (k < v->n)
                            v->v[k] = mki((unsigned char)buf[i]);
                }
                else
                {
                    x = expr();
                    if (k < v->n)
                        v->v[k] = store(type, x);
                    k++;
                }
            }
            P++;
        }
        else if (*P == '=' && P[1] == '"')
        {
            P++;
            settext(v, text(buf, sizeof buf));
        }
        else if (*P == '=')
        {
            P++;
            v->v[0] = store(type, expr());
        }
        if (*P != ',')
            break;
        P++;
    }
    return A_NEXT;
}

/* FOR var=a TO b [STEP s], entered from the FOR line (first) or from its ENDFOR */
static int forstmt(int f, int first)
{
    Value lim, st = mki(1), *e;
    Var *v;

    P = lines[f].s + 1;
    E = lines[f].s + lines[f].len;
    e = ref(&v, NULL);
    P++;
    if (first)
        *e = store(v->type, expr());
    while (P < E && *P != opTO)
        P++;
    P++;
    lim = expr();
    if (*P == opSTEP)
    {
        P++;
        st = expr();
    }
    if (!first)
        *e = store(v->type, binop('+', *e, st));
    if (num(st) >= 0 ? num(*e) <= num(lim) : num(*e) >= num(lim))
        return jump(f, (int)(P - lines[f].s));
    return jump(lines[f].end, 1);
}

static int ifstmt(int pc)
{
    int t = num(cond()) != 0, j;

    if (*P == opTHEN)
    {
        P++;
        if (t)
            return A_NEXT;
        for (j = lines[pc].next; j < nlines && lines[j].s[0] == opELSEIF; j = lines[j].next)
        {
            P = lines[j].s + 1;
            E = lines[j].s + lines[j].len;
            if (num(cond()) != 0)
                return jump(j, (int)(P - lines[j].s));
        }
        return jump(j, 1);
    }
    if (!t)
        return A_SKIP;
    return *P == ':' ? A_NEXT : -1;
}

static int selectstmt(int pc)
{
    double x = num(expr()), a, b;
    int j, m;

    for (j = lines[pc].next; j < nlines && lines[j].s[0] == opCASE; j = lines[j].next)
    {
        P = lines[j].s + 1;
        E = lines[j].s + lines[j].len;
        if (*P == opELSE)
            return jump(j, 2);
        for (m = 0;;)
        {
            a = b = num(expr());
            if (*P == opTO)
            {
                P++;
                b = num(expr());
            }
            m |= x >= a && x <= b;
            if (*P != ',')
                break;
            P++;
        }
        if (m)
            return jump(j, (int)(P - lines[j].s));
    }
    return jump(j, 1);
}

static int statement(int pc)
{
    int c = *P, i;
    Value d, *e;
    Var *v;

    if (islow(c))
    {
        e = ref(&v, NULL);
        if (*P != '=')
            skip();
        else if (P[1] == '"')
        {
            char buf[1024];
            P++;
            settext(v, text(buf, sizeof buf));
        }
        else
        {
            P++;
            d = expr();
            *e = store(v->type, d);
        }
        return A_NEXT;
    }
    if (c >= 'A' && c <= 'Z' && isnum(P[1]))
    {
        skip(); /* class instances are not covered */
        return A_NEXT;
    }
    if (c >= 'A' && c <= 'Z')
    {
        factor();
        return A_NEXT;
    }
    if (c >= opBOOL && c <= opFLOAT)
        return declare();
    P++;
    switch (c)
    {
    case opIF:
        i = ifstmt(pc);
        return i >= 0 ? i : statement(pc);
    case opTHEN: case opENDIF: case opENDSELECT: case opLOOP:
        return A_NEXT;
    case opELSEIF: case opELSE: case opCASE:
        return jump(lines[pc].end, 1);
    case opSELECT:
        return selectstmt(pc);
    case opWHILE:
        return num(cond()) != 0 ? A_NEXT : jump(lines[pc].end, 1);
    case opENDWHILE:
        return jump(lines[pc].end, 0);
    case opENDLOOP:
        return jump(lines[pc].end, 1);
    case opFOR:
        return forstmt(pc, 1);
    case opENDFOR:
        return lines[pc].end < nlines ? forstmt(lines[pc].end, 0) : A_NEXT;
    case opEXIT:
        i = lines[pc].loop;
        return i < 0 ? A_NEXT : jump(lines[i].end, 1);
    case opGOTO:
        for (c = atoi((const char *)P), i = 0; i < nlines && lines[i].label != c; i++);
        return jump(i, 0);
    case opRETURN:
        ret = P < E && *P != ':' ? expr() : mki(0);
        return A_RETURN;
    case opENDFUNCTION:
        ret = mki(0);
        return A_RETURN;
    case opFUNCTION: case opCLASS:
        return jump(lines[pc].end + 1, 0);
    case opEND:
        stop = 1;
        return A_END;
    case opPRINT:
        print();
        return A_NEXT;
    case opFORMAT:
        format();
        return A_NEXT;
    case opINC: case opDEC:
        e = ref(&v, NULL);
        d = mki(1);
        if (*P == ',')
        {
            P++;
            d = expr();
        }
        *e = store(v->type, binop(c == opINC ? '+' : '-', *e, d));
        return A_NEXT;
    case opSLEEP:
        for (i = ticks() + toint(expr()); !stop && ticks() < i; )
        {
            struct timespec t = { 0, 5000000 };
            nanosleep(&t, NULL);
        }
        return A_NEXT;
    case opCLS:
        memset(lcd, 0, sizeof lcd);
        dirty = 0xFFFF;
        flush();
        return A_NEXT;
    case opGRAFIX:
        grafix();
        return A_NEXT;
    }
    P--;
    skip();
    return A_NEXT;
}

/* runs lines from pc until END, RETURN/ENDFUNCTION or the end of the program */
static int run(int pc, int pos)
{
    int act = A_NEXT;

    while (!stop && pc >= 0 && pc < nlines)
    {
        P = lines[pc].s + pos;
        E = lines[pc].s + lines[pc].len;
        act = A_NEXT;
        while (P < E && act == A_NEXT)
        {
            if (*P == ':')
                P++;
            else
                act = statement(pc);
        }
        if (act == A_RETURN || act == A_END)
            return act;
        if (act == A_JUMP)
        {
            pc = jpc;
            pos = jpos;
        }
        else
        {
            pc++;
            pos = 0;
        }
    }
    return A_END;
}

/* pairs block openers with their closers and chains ELSEIF/ELSE/CASE lines */
static void link(void)
{
    int stack[256], tail[256], sp = 0, i, j, o, c;

    for (i = 0; i < 676; i++)
        funcs[i] = -1;
    for (i = 0; i < nlines; i++)
    {
        unsigned char *s = lines[i].s;
        c = s[0];
        lines[i].end = lines[i].next = nlines;
        lines[i].loop = -1;
        for (j = sp - 1; j >= 0 && lines[i].loop < 0; j--)
            if (lines[stack[j]].s[0] == opFOR || lines[stack[j]].s[0] == opWHILE || lines[stack[j]].s[0] == opLOOP)
                lines[i].loop = stack[j];
        if (c == opFUNCTION)
        {
            o = s[1] >= opBOOL && s[1] <= opFLOAT ? 2 : 1;
            if (s[o] >= 'A' && s[o] <= 'Z' && s[o + 1] >= 'A' && s[o + 1] <= 'Z')
                funcs[(s[o] - 'A') * 26 + s[o + 1] - 'A'] = i;
        }
        if ((c == opIF && lines[i].len > 0 && s[lines[i].len - 1] == opTHEN) || c == opSELECT || c == opWHILE ||
            c == opFOR || c == opLOOP || c == opFUNCTION || c == opCLASS)
        {
            if (sp < 256)
            {
                stack[sp] = tail[sp] = i;
                sp++;
            }
        }
        else if ((c == opELSEIF || c == opELSE || c == opCASE) && sp > 0)
        {
            lines[tail[sp - 1]].next = i;
            tail[sp - 1] = i;
        }
        else if ((c == opENDIF || c == opENDSELECT || c == opENDWHILE || c == opENDFOR || c == opENDLOOP ||
                  c == opENDFUNCTION || c == opENDCLASS) && sp > 0)
        {
            sp--;
            lines[tail[sp]].next = i;
            for (o = stack[sp]; o < i; o = lines[o].next)
                lines[o].end = i;
            lines[i].end = stack[sp];
        }
    }
}

static void halt(void)
{
    stop = 1;
    if (started)
        pthread_join(thread, NULL);
    started = 0;
}

static void clear(void)
{
    int i;

    for (i = 0; i < 676; i++)
        if (!globals[i].alias)
            free(globals[i].v);
    memset(globals, 0, sizeof globals);
}

static void unload(void)
{
    int i;

    for (i = 0; i < nlines; i++)
        free(lines[i].s);
    free(lines);
    lines = NULL;
    nlines = 0;
}

static void *main_thread(void *arg)
{
    (void)arg;
    run(0, 0);
    return NULL;
}

int InitRuntime(DeviceCallback device, DisplayCallback display)
{
    halt();
    device_out = device;
    display_out = display;
    return OK;
}

int TerminateRuntime(void)
{
    halt();
    clear();
    unload();
    return OK;
}

int LoadApplication(const unsigned char *code, int size)
{
    int i = 0, len, cont = 0;
    Line *l;

    halt();
    unload();
    while (code && i + 3 <= size)
    {
        len = code[i + 2];
        if (len == 2 && i + 3 < size && code[i + 3] == 0xFF)
            break;
        if (len < 2 || i + 2 + len > size)
            return FAULT;
        if (!cont)
        {
            lines = realloc(lines, (nlines + 1) * sizeof(Line));
            l = &lines[nlines++];
            l->label = code[i] << 8 | code[i + 1];
            l->len = 0;
            l->s = NULL;
        }
        l = &lines[nlines - 1];
        l->s = realloc(l->s, l->len + len);
        memcpy(l->s + l->len, code + i + 3, len - 2);
        l->len += len - 2;
        cont = l->len > 0 && l->s[l->len - 1] == '\\';
        l->len -= cont;
        l->s[l->len] = l->s[l->len + 1] = 0;
        i += 2 + len;
    }
    link();
    return OK;
}

int StartApplication(void)
{
    halt();
    if (!lines)
        return FAULT;
    clear();
    stop = 0;
    clock_gettime(CLOCK_MONOTONIC, &t0);
    started = pthread_create(&thread, NULL, main_thread, NULL) == 0;
    return started ? OK : FAULT;
}

int ResetApplication(void)
{
    halt();
    clear();
    return OK;
}
