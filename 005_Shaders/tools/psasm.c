/* Assembles a D3D pixel shader source (.asm) into the bytecode (.ps) that WPF loads, with
   Debian's libmojoshader-dev, then parses the bytecode back to check it.
   cc psasm.c -o psasm -lmojoshader -lm && ./psasm RGBEffect.asm RGBEffect.ps */
#include <stdio.h>
#include <stdlib.h>
#include <mojoshader/mojoshader.h>

int main(int argc, char **argv)
{
    static char src[65536];
    FILE *in = fopen(argv[1], "rb");
    size_t len = fread(src, 1, sizeof(src) - 1, in);
    fclose(in);
    const MOJOSHADER_parseData *asm_ = MOJOSHADER_assemble(argv[1], src, (unsigned int)len, NULL, 0,
        NULL, 0, NULL, 0, NULL, NULL, NULL, NULL, NULL);
    if (asm_->error_count > 0)
    {
        fprintf(stderr, "%s:%d: %s\n", argv[1], asm_->errors[0].error_position, asm_->errors[0].error);
        return 1;
    }
    const MOJOSHADER_parseData *check = MOJOSHADER_parse(MOJOSHADER_PROFILE_BYTECODE, "main",
        (const unsigned char *)asm_->output, asm_->output_len, NULL, 0, NULL, 0, NULL, NULL, NULL);
    if (check->error_count > 0)
    {
        fprintf(stderr, "bytecode: %s\n", check->errors[0].error);
        return 1;
    }
    FILE *out = fopen(argv[2], "wb");
    fwrite(asm_->output, 1, asm_->output_len, out);
    fclose(out);
    printf("%s: %s %d.%d, %d bytes\n", argv[2], check->shader_type == MOJOSHADER_TYPE_PIXEL ? "ps" : "?",
        check->major_ver, check->minor_ver, asm_->output_len);
    return 0;
}
