// ZBufferEffect: s0 = Input (the Z picture), c0..c3 = RFactor, GFactor, BFactor, AFactor.
// Out: rgb = (r * RFactor, g * GFactor, b * BFactor) + a * AFactor, opaque.
ps_2_0
def c4, 1, 0, 0, 0
dcl t0.xy
dcl_2d s0
texld r0, t0, s0
mul r2.x, r0.x, c0.x
mul r2.y, r0.y, c1.x
mul r2.z, r0.z, c2.x
mad r2.xyz, r0.w, c3.x, r2
mov r2.w, c4.x
mov oC0, r2
